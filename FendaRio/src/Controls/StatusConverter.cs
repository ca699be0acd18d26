/*
 * Binding converter that turns the status text into a brush: orange for the in-progress text,
 * green for the completed text, and a brush left at its default color for anything else.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace FendaRio.Controls
{
    public class StatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value makes this cast throw, while null falls through to the default
            // case.
            string strValue = (string)value;
            SolidColorBrush colorBrush = new SolidColorBrush();
            switch (strValue)
            {
                case "进行中":
                    colorBrush.Color = System.Windows.Media.Color.FromRgb(255, 173, 11);
                    break;
                case "已完成":
                    colorBrush.Color = System.Windows.Media.Color.FromRgb(0, 193, 138);
                    break;
                default:
                    break;
            }
            return colorBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only, so converting back yields null.
            return null;
        }

    }
}
