/*
 * Turns a routed event into the Name of the control passed as the command parameter, for use with
 * MvvmLight's EventToCommand. Click expects a Button; MouseDown and GotFocus expect a PasswordBox.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.Common
{
	public class EventArgsConverter : IEventArgsConverter
	{
		public Object Convert(Object value, Object parameter)
		{
			try
			{
				var arg = (RoutedEventArgs)value;

				if (arg.RoutedEvent.Name == "Click")
				{
					var btn = parameter as Button;
					return btn.Name;
				}
				if (arg.RoutedEvent.Name == "MouseDown")
				{
					var tbPsw = parameter as PasswordBox;
					return tbPsw.Name;
				}
				if (arg.RoutedEvent.Name == "GotFocus")
				{
					var tbPsw = parameter as PasswordBox;
					return tbPsw.Name;
				}
			}
			catch (Exception e)
			{
				// A parameter of another type makes the cast give null, so reading Name throws;
				// the message box shows this and the method returns null.
				MessageBox.Show("异常：" + e.Message);
			}

			return null;
		}
	}
}
