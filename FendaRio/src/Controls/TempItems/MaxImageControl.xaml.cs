/*
 * Shows one image enlarged on a dimmed NameListBackground window, with a control bar offering only
 * a close action. The constructor sizes the image from the primary screen, centres the control on
 * the background, and plays a scale animation; Show then displays the background and CallClose
 * closes it. The other IWindowWithBar members do nothing, and the page calls return null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FendaRio.Common;
using FendaRio.views;

namespace FendaRio.Controls.TempItems
{
	public partial class MaxImageControl : UserControl, IWindowWithBar
	{
		public NameListBackground bg = new NameListBackground();

		private double scrWidth = SystemParameters.PrimaryScreenWidth;

		private double scrHeight = SystemParameters.PrimaryScreenHeight;

		public MaxImageControl(ImageSource source)
		{
			InitializeComponent();
			ctrlbar.SetParent(this);
			ctrlbar.Styletype = (uint)StyleType.CLOSE;
			if (!bg.can.Children.Contains(this))
			{
				// The image takes 80% of the primary screen and the control adds 64 pixels of
				// height on top of that; on a 1920×1080 screen the image is 1536×864 and the
				// control is 1536×928.
				mainImage.Width = scrWidth * 0.8;
				mainImage.Height = scrHeight * 0.8;
				mainImage.Source = source;
				Width = scrWidth * 0.8;
				Height = scrHeight * 0.8 + 64.0;
				Tool.WindowScale(this, Width / 2.0, Height / 2.0, 150);
				bg.can.Children.Add(this);
				bg.SetChildToCenter(this);
				// A black backdrop at 0.7 opacity dims whatever lies behind the enlarged image.
				bg.back.Background = Tool.GetColorByHex("#000000");
				bg.back.Opacity = 0.7;
			}
		}

		public void Show()
		{
			bg.Show();
			bg.SetTimeTopmost();
		}

		public void CallClose()
		{
			bg.Close();
		}

		public void CallRotate()
		{
		}

		public void CallReturn()
		{
		}

		public Tuple<bool, int, int> CallPrePage()
		{
			return null;
		}

		public Tuple<bool, int, int> CallNextPage()
		{
			return null;
		}

		public void CallMaxWindow()
		{
		}

		public void CallPublish()
		{
		}

		public void CallExpandWindow()
		{
		}
	}
}
