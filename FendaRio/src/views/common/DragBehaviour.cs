/*
 * Lets the user drag a WPF element with the left mouse button, in two variants: one for an element
 * inside a Canvas and one for an element inside a Grid. On press, each behavior finds the parent
 * panel, records where the element was grabbed and captures the mouse. Each move then sets a new
 * position, clamped to the panel, and releasing the button ends the drag. DragBehaviour positions
 * the element through Canvas.Left and Canvas.Top, while DragBehaviourGrid uses the element's
 * Margin.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Xml.Linq;

namespace FendaRio.views.common
{
	/// <summary>
	/// 拖拽
	/// </summary>
	public class DragBehaviour : Behavior<UIElement>
	{
		/// <summary>
		/// Found on the first press, and only if the visual parent is a Canvas; otherwise it stays
		/// null and moves are ignored.
		/// </summary>
		private Canvas canvas;
		/// <summary>
		/// Press point relative to the element's top-left corner; subtracting it on each move keeps
		/// the element from jumping to the pointer.
		/// </summary>
		private Point mouseOffset;
		/// <summary>
		/// When set, its sp width raises the left limit, so the element cannot be moved over that
		/// area.
		/// </summary>
		private WindowCourse m_parent = null;
		
		private bool isDragging = false;
		public DragBehaviour(WindowCourse parent)
		{
			m_parent = parent;
		}
		public DragBehaviour() { }
		protected override void OnAttached()
		{
			base.OnAttached();
			// 鼠标左键按下时挂载保存拖拽位置方法
			this.AssociatedObject.MouseLeftButtonDown += this.AssociatedObject_MouseLeftButtonDown;
			// 鼠标移动时拖动元素方法
			this.AssociatedObject.MouseMove += this.AssociatedObject_MouseMove;
			// 鼠标左键松开时停止拖动操作
			this.AssociatedObject.MouseLeftButtonUp += this.AssociatedObject_MouseLeftButtonUp;
		}
		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.MouseLeftButtonDown -= this.AssociatedObject_MouseLeftButtonDown;
			this.AssociatedObject.MouseMove -= this.AssociatedObject_MouseMove;
			this.AssociatedObject.MouseLeftButtonUp -= this.AssociatedObject_MouseLeftButtonUp;
		}
		private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.canvas == null)
				this.canvas = VisualTreeHelper.GetParent(this.AssociatedObject) as Canvas;
			this.isDragging = true;
			// Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving even when the
			// pointer leaves the element during a fast drag.
			this.mouseOffset = e.GetPosition(this.AssociatedObject);
			this.AssociatedObject.CaptureMouse();
		}
		private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.isDragging && this.canvas != null)
			{
                Point mousePosition = e.GetPosition(this.canvas);
				
				double cheight = this.AssociatedObject.DesiredSize.Height;
				double cwidth = this.AssociatedObject.DesiredSize.Width;

				// Example: pointer at (300, 200) in the canvas, grabbed at (20, 10) in the
				// element, gives newleft 280 and newtop 190.
				double newtop = mousePosition.Y - mouseOffset.Y;
				double newleft = mousePosition.X - mouseOffset.X;

				// Elements other than ControlBar may leave the canvas partly, but 100 units must
				// stay visible. For example, with a width of 250 and no parent, newleft cannot go
				// below -150, and it cannot go above the canvas width minus 100.
				if (sender.GetType() != typeof(FendaRio.Controls.ControlBar))
				{
					if (m_parent == null)
					{
						if (newleft < 100 - cwidth)
							newleft = 100 - cwidth;
					}
					else
					{
						// Example: with sp 60 wide and an element 250 wide, the lowest left
						// becomes -90.
						if (newleft < 100 - cwidth + this.m_parent.sp.ActualWidth)
							newleft = 100 - cwidth + this.m_parent.sp.ActualWidth;

					}
					if (newtop < 0)
						newtop = 0;
					if (newleft > this.canvas.ActualWidth - 100)
						newleft = this.canvas.ActualWidth - 100;
					if (sender.GetType() != typeof(FendaRio.Controls.ControlBar))
					if (newtop > (this.canvas.ActualHeight - 100))
						newtop = (this.canvas.ActualHeight - 100);

				}
				else
				{
					// ControlBar is kept fully inside the canvas, using its measured DesiredSize.
					if (newleft < 0)
						newleft = 0;
					if (newtop < 0)
						newtop = 0;
					if (newleft > (this.canvas.ActualWidth - cwidth))
						newleft = (this.canvas.ActualWidth - cwidth);
					if (newtop > (this.canvas.ActualHeight - cheight))
						newtop = (this.canvas.ActualHeight - cheight);

				}
				// These attached properties only place the element because its parent is a Canvas.
				this.AssociatedObject.SetValue(Canvas.TopProperty, newtop);
				this.AssociatedObject.SetValue(Canvas.LeftProperty, newleft);
			}

		}
		/// <summary>
		/// Releasing the capture returns mouse input to normal hit testing.
		/// </summary>
		private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.isDragging)
			{
				this.AssociatedObject.ReleaseMouseCapture();
				this.isDragging = false;
			}
		}
	}
	/// <summary>
	/// 拖拽
	/// </summary>
	public class DragBehaviourGrid : Behavior<UIElement>
	{
		private Grid grid;
		private Point mouseOffset;
		private bool isDragging = false;
		protected override void OnAttached()
		{
			base.OnAttached();
			// 鼠标左键按下时挂载保存拖拽位置方法
			this.AssociatedObject.MouseLeftButtonDown += this.AssociatedObject_MouseLeftButtonDown;
			// 鼠标移动时拖动元素方法
			this.AssociatedObject.MouseMove += this.AssociatedObject_MouseMove;
			// 鼠标左键松开时停止拖动操作
			this.AssociatedObject.MouseLeftButtonUp += this.AssociatedObject_MouseLeftButtonUp;
		}
		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.MouseLeftButtonDown -= this.AssociatedObject_MouseLeftButtonDown;
			this.AssociatedObject.MouseMove -= this.AssociatedObject_MouseMove;
			this.AssociatedObject.MouseLeftButtonUp -= this.AssociatedObject_MouseLeftButtonUp;
		}
		private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.grid == null)
				this.grid = VisualTreeHelper.GetParent(this.AssociatedObject) as Grid;
			this.isDragging = true;
			this.mouseOffset = e.GetPosition(this.AssociatedObject);
			this.AssociatedObject.CaptureMouse();
		}
		private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.isDragging)
			{
				Point mousePosition = e.GetPosition(this.grid);
				// Size comes from the explicit Width and Height values rather than DesiredSize,
				// converted through their string form.
				var width = this.AssociatedObject.GetValue(FrameworkElement.WidthProperty);
				double cwidth = double.Parse(width.ToString());
				var height = this.AssociatedObject.GetValue(FrameworkElement.HeightProperty);
				double cheight = double.Parse(height.ToString());

				double newtop = mousePosition.Y - mouseOffset.Y;
				double newleft = mousePosition.X - mouseOffset.X;
				// Uses the same 100-unit limits as DragBehaviour without a parent, measured
				// against the grid's actual size.
				if (newleft < 100 - cwidth)
					newleft = 100 - cwidth;
				if (newtop < 0)
					newtop = 0;
				if (newleft > this.grid.ActualWidth - 100)
					newleft = this.grid.ActualWidth - 100;
				if (sender.GetType() != typeof(FendaRio.Controls.ControlBar))
				if (newtop > this.grid.ActualHeight - 100)
					newtop =this.grid.ActualHeight - 100;
				// Position is written as left and top margin, with zero right and bottom margins.
				this.AssociatedObject.SetValue(Grid.MarginProperty, new Thickness(newleft, newtop, 0, 0));
			}

		}
		private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.isDragging)
			{
				this.AssociatedObject.ReleaseMouseCapture();
				this.isDragging = false;
			}
		}
	}
}
