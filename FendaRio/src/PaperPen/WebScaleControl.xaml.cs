/*
 * A WPF user control whose close button hands closing to whoever assigned CloseGuider; the control
 * never hides or removes itself.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol;
using FendaRio.Protocol.H5;
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// WebScaleControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebScaleControl : UserControl
    {
        public delegate void Close();
        public Close CloseGuider;

        public WebScaleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With CloseGuider unset, clicking close does nothing.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseGuider != null)
            {
                CloseGuider();
            }
        }
    }
}
