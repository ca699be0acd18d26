/*
 * Replays one user's recorded pen points in a sized panel. SetParam must supply the size and a
 * CompareInfo before Loaded fires. Loaded then builds a Drawing over drawWindow at 270 degrees and
 * feeds it every stored point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// CompareControl.xaml 的交互逻辑
    /// </summary>
    public partial class CompareControl : UserControl
    {
        //真实比例
        private double _height = 0;
        private double _width = 0;

        private CompareInfo _info = null;

        /// <summary>
        /// The device size is read from the global config when the control is constructed, and
        /// handed to Drawing.
        /// </summary>
        int m_nDeviceW = App.gIniConfig.robot.width;
        int m_nDeviceH = App.gIniConfig.robot.height;

        private Drawing drawing = null;
        private Angle angle = Angle._270;

        public CompareControl()
        {
            InitializeComponent();
        }

        public void SetParam(double height, double width, CompareInfo info)
        {
            _height = height;
            _width = width;
            _info = info;
            Title.Text = info.username;
        }

        /// <summary>
        /// 画布加载时，设置画布的大小。
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Zero here means SetParam was never called or got a zero size, so nothing is sized or
            // drawn.
            if (_height == 0 || _width == 0)
                return;

            this.Height = _height;
            this.Width = _width;
            // The second row takes the height left after 44 units, e.g. 344 for a height of 388.
            row2.Height = new GridLength(_height-44);
            col1.Width = new GridLength(_width);

            drawing = new Drawing(drawWindow, angle, m_nDeviceW, m_nDeviceH,0,270);
            drawing.myControl.Children.Clear();

            List<RobotPoint> points = _info.rbPoint;
          
            // Queued to run after Loaded returns. Each inner Invoke runs synchronously on this
            // same dispatcher thread, so points reach recvData in list order with the current
            // index.
            this.Dispatcher.InvokeAsync((() => {
                if (points != null)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            drawing.recvData(points[i].bIndex, points[i].bPenStatus, points[i].bx, points[i].by, points[i].bPress);
                        }));
                    }
                }
            }));
        }

    }

    /// <summary>
    /// 题目的显示。
    /// </summary>
    public class DrawControlItems
    {
        /// <summary>
        /// Static, so one dictionary is shared by all instances for the life of the process.
        /// </summary>
        public static  Dictionary<string, Item> ResultItems = new Dictionary<string, Item>();

        public DrawControlItems()
        {

        }
    }
}
