using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// SingleHandWriteControl.xaml 的交互逻辑
    /// 作答中学生的笔迹小窗。points 是卡片正在记录的笔点集合，学生继续书写时新点随之画出。
    /// </summary>
    public partial class SingleHandWriteControl : UserControl
    {
        /// <summary>
        /// 关闭所在的背景窗口
        /// </summary>
        public Action close;

        private List<RobotPoint> m_points = null;
        private int nDrawCount = 0;
        private Drawing drawing = null;
        private DispatcherTimer timer = new DispatcherTimer();
        int m_nDeviceW = App.gIniConfig.robot.width;
        int m_nDeviceH = App.gIniConfig.robot.height;

        public SingleHandWriteControl(string uid, List<RobotPoint> points)
        {
            InitializeComponent();
            // 按 1920x1080 设计的大小，换算到当前屏幕
            this.Width = this.Width * SystemParameters.PrimaryScreenWidth / 1920;
            this.Height = this.Height * SystemParameters.PrimaryScreenHeight / 1080;
            RbControlManager mana = RbControlManager.CreateInstance();
            if (mana.dicMappingRef.ContainsKey(uid))
            {
                stuName.Text = mana.dicMappingRef[uid].username;
            }
            m_points = points;
            // 与作答界面实时画点的时钟相同，41 ms
            timer.Interval = TimeSpan.FromMilliseconds(41);
            timer.Tick += Timer_Tick;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (drawing == null)
                drawing = new Drawing(drawCanvas, Angle._270, m_nDeviceW, m_nDeviceH, 0, 270);
            Timer_Tick(null, null);
            timer.Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }

        /// <summary>
        /// 画出上次之后新加的点
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (m_points == null)
                return;
            for (; nDrawCount < m_points.Count; nDrawCount++)
            {
                RobotPoint p = m_points[nDrawCount];
                drawing.recvData(p.bIndex, p.bPenStatus, p.bx, p.by, p.bPress);
            }
        }

        /// <summary>
        /// 点击小窗以外的地方时调用：关闭小窗
        /// </summary>
        public void Action()
        {
            timer.Stop();
            if (close != null)
                close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Action();
        }
    }
}
