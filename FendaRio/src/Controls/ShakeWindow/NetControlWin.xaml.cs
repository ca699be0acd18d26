/*
 * Hosts the network-control switch inside a course window, with a pair of on/off buttons, two
 * content panels and an OK button that raises eventClose. A tap on the switch flips the state,
 * updates the buttons and the view model's IsOn, asks the parent WindowCourse to apply it, and
 * shows the panel that matches the parent's result before reporting a status through ZGCourse. On
 * load, the panels and buttons are set up from the view model's IsOn. Touch and click are tracked
 * apart: a touch sets a flag that suppresses the matching click path, and the action runs when the
 * finger leaves instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FendaRio.Common;
using FendaRio.ViewModel;
using FendaRio.views;
using FendaRio.ZhuGe.Module;

namespace FendaRio.Controls.ShakeWindow
{
	public partial class NetControlWin : UserControl
	{
		public delegate void EventClickSwitch(bool? isOn);

		public delegate void EventClose();

		public EventClose eventClose = null;

		private WindowCourse m_parent = null;

		/// <summary>
		/// Shared view model from the IoC container; it becomes the DataContext, so InitStatus and
		/// ShowBtn read and write the same IsOn.
		/// </summary>
		private NetControlViewModel inst = SimpleIoc.Default.GetInstance<NetControlViewModel>();

		private ZGCourse evCourse = SimpleIoc.Default.GetInstance<ZGCourse>();

		/// <summary>
		/// Set on touch-down of OK so the click handler ignores the press and TouchLeave closes
		/// instead.
		/// </summary>
		private bool bOkTouchDown = false;

		private bool bSwitchTouchDown = false;

		public NetControlWin(WindowCourse parent)
		{
			InitializeComponent();
			DataContext = inst;
			m_parent = parent;
		}

		/// <summary>
		/// Shows exactly one of the two switch buttons and keeps the view model's IsOn in step with
		/// it.
		/// </summary>
		private void ShowBtn(TeacherControl ctrl)
		{
			if (ctrl == TeacherControl.ON)
			{
				switchBtnOff.Visibility = Visibility.Hidden;
				switchBtnOn.Visibility = Visibility.Visible;
				inst.IsOn = true;
			}
			else
			{
				switchBtnOff.Visibility = Visibility.Visible;
				switchBtnOn.Visibility = Visibility.Hidden;
				inst.IsOn = false;
			}
		}

		/// <summary>
		/// The sender says which button was pressed, and the new state is its opposite: pressing
		/// the visible On button turns control OFF. The buttons flip before the parent is asked. A
		/// result of 0 shows the on panel and 1 shows the off panel with status 关闭; any other
		/// result leaves the panels as they were and still reports 开启.
		/// </summary>
		private void OnSwitch(object sender)
		{
			TeacherControl ctrl = TeacherControl.OFF;
			if (sender == switchBtnOn)
			{
				ctrl = TeacherControl.OFF;
			}
			else
			{
				ctrl = TeacherControl.ON;
			}
			ShowBtn(ctrl);
			if (m_parent != null)
			{
				int result = m_parent.SwitchNetControl(ctrl);
				ZGCourse.kNCStatus status = ZGCourse.kNCStatus.开启;
				if (result == 0)
				{
					m_contentOn.Visibility = Visibility.Visible;
					m_contentOff.Visibility = Visibility.Hidden;
				}
				else if (result == 1)
				{
					m_contentOn.Visibility = Visibility.Hidden;
					m_contentOff.Visibility = Visibility.Visible;
					status = ZGCourse.kNCStatus.关闭;
				}
				evCourse.EventNetControl(status);
			}
		}

		private void switch_Checked(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			// While a touch is in progress the toggle is left to switch_Checked_TouchLeave, so one
			// gesture does not switch twice.
			if (!bSwitchTouchDown)
			{
				OnSwitch(sender);
			}
		}

		/// <summary>
		/// A null IsOn falls through both branches: the panels stay as they are and the buttons are
		/// shown as ON.
		/// </summary>
		private void InitStatus()
		{
			NetControlViewModel viewModel = DataContext as NetControlViewModel;
			bool? isOn = viewModel.IsOn;
			TeacherControl ctrl = TeacherControl.ON;
			if (isOn == true)
			{
				m_contentOn.Visibility = Visibility.Visible;
				m_contentOff.Visibility = Visibility.Hidden;
				ctrl = TeacherControl.ON;
			}
			else if (isOn == false)
			{
				m_contentOn.Visibility = Visibility.Hidden;
				m_contentOff.Visibility = Visibility.Visible;
				ctrl = TeacherControl.OFF;
			}
			ShowBtn(ctrl);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (!bOkTouchDown && eventClose != null)
			{
				eventClose();
			}
		}

		public void winShark()
		{
			// Replaces any existing render transform with a fresh translation, then hands the
			// control's centre (half Width, half Height) to Tool.WindowShiver.
			RenderTransform = new TranslateTransform();
			Tool.WindowShiver(this, Width / 2.0, Height / 2.0);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			InitStatus();
		}

		private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Marking mouse presses handled keeps them from bubbling to the containers behind this
			// control.
			e.Handled = true;
		}

		private void btnOK_TouchDown(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			bOkTouchDown = true;
		}

		private void btnOK_TouchLeave(object sender, TouchEventArgs e)
		{
			if (bOkTouchDown)
			{
				if (eventClose != null)
				{
					eventClose();
				}
				bOkTouchDown = false;
			}
		}

		private void switch_Checked_TouchDown(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			bSwitchTouchDown = true;
		}

		private void switch_Checked_TouchLeave(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			// Runs the toggle only if the touch started on the switch, then clears the flag so
			// later clicks work again.
			if (bSwitchTouchDown)
			{
				OnSwitch(sender);
				bSwitchTouchDown = false;
			}
		}
	}
}
