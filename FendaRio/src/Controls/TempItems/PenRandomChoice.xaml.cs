/*
 * Asks a teacher to confirm a single- or multiple-choice pen practice on a modal-style background
 * window owned by the course window. The constructor sets the practice type, wires the
 * shake-on-outside-press behaviour, and shows the background at once. Confirming sends a
 * ProtocolTempPractice request; on success the answer id is stored in DataPackage, the background
 * is hidden, and the parent builds the choice view; on failure a toast may be shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.views;

namespace FendaRio.Controls.TempItems
{
	public partial class PenRandomChoice : UserControl
	{
		private PRACTICE_TYPE type;

		public PRACTICE_TYPE Type
		{
			get
			{
				return type;
			}
			// SINGLE and MULTICHOICE map to the request type strings "select" and "multiselect";
			// only MULTICHOICE changes choiceType and the title. Other values leave both
			// untouched. The setter touches title, so it must run after InitializeComponent.
			set
			{
				type = value;
				switch (type)
				{
				case PRACTICE_TYPE.SINGLE:
					DataPackage.Type = "select";
					break;
				case PRACTICE_TYPE.MULTICHOICE:
					DataPackage.Type = "multiselect";
					choiceType = PRACTICE_TYPE.MULTICHOICE;
					title.Text = "多选题";
					break;
				}
			}
		}

		private PRACTICE_TYPE choiceType = PRACTICE_TYPE.SINGLE;

		private RbControlManager rbManager = RbControlManager.CreateInstance();

		public NameListBackground bg = new NameListBackground();

		private WindowCourse m_parent = null;

		public ClassPackageModel DataPackage = new ClassPackageModel();

		private bool bTouchDownCancel = false;

		public PenRandomChoice(WindowCourse p, PRACTICE_TYPE _type)
		{
			InitializeComponent();
			m_parent = p;
			Type = _type;
			// Presses on the surrounding canvas shake the dialog. The control's own handlers below
			// mark presses handled, so presses inside it do not bubble to the canvas and do not
			// shake it.
			bg.can.MouseLeftButtonDown += (sender, e) =>
			{
				Tool.WindowShiver(this, Width / 2.0, Height / 2.0);
			};
			bg.can.TouchDown += (sender, e) =>
			{
				Tool.WindowShiver(this, Width / 2.0, Height / 2.0);
			};
			MouseLeftButtonDown += (sender, e) =>
			{
				e.Handled = true;
			};
			TouchDown += (sender, e) =>
			{
				e.Handled = true;
			};
			// Centres the control on the primary screen through its right and bottom offsets
			// before the background is shown.
			Canvas.SetRight(this, (SystemParameters.PrimaryScreenWidth - Width) / 2.0);
			Canvas.SetBottom(this, (SystemParameters.PrimaryScreenHeight - Height) / 2.0);
			bg.can.Children.Add(this);
			bg.Owner = m_parent;
			bg.Show();
			bg.SetTimeTopmost();
		}

		/// <summary>
		/// Centres the control over the whiteboard and shifts it right by the package list's width.
		/// With a whiteboard 1600 wide, Width 400 and a list 200 wide, Left becomes 600 + 200 =
		/// 800. Canvas.Left takes precedence over the Right set in the constructor.
		/// </summary>
		public void SetCenterPostion()
		{
			Point center = default(Point);
			center.X = (m_parent.whiteBoardCanvas.ActualWidth - Width) / 2.0;
			center.Y = (m_parent.whiteBoardCanvas.ActualHeight - Height) / 2.0;
			Canvas.SetLeft(this, center.X + m_parent.listviewPackage.ActualWidth);
			Canvas.SetTop(this, center.Y);
		}

		public void SatrAnswer()
		{
			ProtocolTempPractice protocol = new ProtocolTempPractice(m_parent.Course.ClassBagid, "", "1", "4", choiceType);
			// Dispatcher.InvokeAsync runs the UI work on the control's thread, whatever thread
			// delivers the callback.
			protocol.SendAsync(new RespondCallbackHandler((int status, int code, object ret) =>
			{
				if (status == 0 && code == 0)
				{
					Dispatcher.InvokeAsync(() =>
					{
						rbManager.RandomChoiceStarAnswer(choiceType);
						RetProtocolTempPractice result = ret as RetProtocolTempPractice;
						DataPackage.AnsID = result.data.msg;
						// The background is only hidden, not closed, because this control is
						// passed on to CreatePenChoice.
						bg.Visibility = Visibility.Hidden;
						m_parent.CreatePenChoice(DataPackage, this);
					});
				}
				else
				{
					// Only codes -2 and 20010 produce a toast; other failures are silent.
					Dispatcher.InvokeAsync(() =>
					{
						CommonToast toast = new CommonToast();
						if (code == -2)
						{
							toast.ShowToastFail("发布失败，请检查网络后重试");
						}
						else if (code == 20010)
						{
							toast.ShowToastWarn("有习题未收取，暂不支持发布");
						}
					});
				}
			}));
		}

		private void btnClose_MouseLeftButtonUp(object sender, EventArgs e)
		{
			bg.Close();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (sender == btnCancel)
			{
				bg.Close();
			}
			else if (sender == btnOK)
			{
				SatrAnswer();
			}
		}

		private void btnCancel_TouchDown(object sender, TouchEventArgs e)
		{
			bTouchDownCancel = true;
		}

		/// <summary>
		/// The touch action follows the sender, as the click handler does, and the flag is cleared
		/// whether or not it fired.
		/// </summary>
		private void btnCancel_TouchLeave(object sender, TouchEventArgs e)
		{
			if (bTouchDownCancel)
			{
				if (sender == btnCancel)
				{
					bg.Close();
				}
				else if (sender == btnOK)
				{
					SatrAnswer();
				}
			}
			bTouchDownCancel = false;
		}
	}
}
