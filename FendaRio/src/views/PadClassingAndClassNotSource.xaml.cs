/*
 * Shows a fixed window that does nothing but close: both handlers, one for a mouse press taking
 * plain EventArgs and one for a button click, call Close.
 */
using System.Windows;

namespace FendaRio.views
{
    /// <summary>
    /// PadClassingAndClassNotSource.xaml 的交互逻辑
    /// </summary>
    public partial class PadClassingAndClassNotSource : Window
    {
        public PadClassingAndClassNotSource()
        {
            InitializeComponent();
        }

        private void close_MouseDown(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
