/*
 * Holds a rating view and the converter behind its status text. The view's canvas consumes
 * left-button presses, and TextConverter turns a star count, given as a code from "0" to "5", into
 * its matching rating label for display.
 */
using FendaRio.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FendaRio.Controls {
    /// <summary>
    /// judgeView.xaml 的交互逻辑
    /// </summary>
    public partial class JudgeView : UserControl {
        public JudgeView() {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Handled stops the press from bubbling further, so enclosing elements do not also
        /// react to clicks made on the canvas.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
        }
    }

    public class TextConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string statusText;
            //给状态码赋状态文本  
            switch (value.ToString()) {
                // The value is matched by its ToString form, so an int 3 and a string "3" both
                // select the third label; value must not be null. Any other code, such as "6" or
                // "-1", falls to default and yields null.
                case "0":
                    statusText = "点击星星评价";
                    break;
                case "1":
                    statusText = "不及格";
                    break;
                case "2":
                    statusText = "及格";
                    break;
                case "3":
                    statusText = "还不错";
                    break;
                case "4":
                    statusText = "良好";
                    break;
                case "5":
                    statusText = "优秀";
                    break;
                default:
                    statusText = null;
                    break;
            }

            return statusText;
        }

        /// <summary>
        /// This method maps codes to the same labels that Convert does, rather than turning labels
        /// back into codes, so a label passed in here matches no case and returns null.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string statusText;
            //给状态码赋状态文本  

            switch (value.ToString()) {
                case "0":
                    statusText = "点击星星评价";
                    break;
                case "1":
                    statusText = "不及格";
                    break;
                case "2":
                    statusText = "及格";
                    break;
                case "3":
                    statusText = "还不错";
                    break;
                case "4":
                    statusText = "良好";
                    break;
                case "5":
                    statusText = "优秀";
                    break;
                default:
                    statusText = null;
                    break;
            }

            return statusText;
        }
    }
}
