/*
 * Shows one student's strokes enlarged inside a window. A scale transform is driven by the
 * window's progress control, and a replay button asks the owner, through the jump delegate, to
 * switch views. The strokes are drawn once, on the first Loaded event, with the same Drawing
 * settings as the answer card, and scaling is applied on top of them through sfr.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FendaRio.Common;
using FendaRio.ViewModel;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// MaxHandWriteControl.xaml 的交互逻辑
    /// 放大显示一个学生的作答笔迹（最后一步），缩放跟随窗口控制栏的进度条。
    /// </summary>
    public partial class MaxHandWriteControl : UserControl
    {
        public delegate void GoJump(string msg);
        /// <summary>
        /// 切换到回放（"go_replay"）
        /// </summary>
        public GoJump jump;

        /// <summary>
        /// 缩放比例（百分比），窗口把控制栏的进度条绑定到它
        /// </summary>
        public ProgressValueViewModel v = new ProgressValueViewModel();

        private MaxHandWriteWindow m_parent = null;
        private List<RobotPoint> m_points = null;
        private Drawing drawing = null;
        /// <summary>
        /// Read from the ini config when the control is constructed.
        /// </summary>
        int m_nDeviceW = App.gIniConfig.robot.width;
        int m_nDeviceH = App.gIniConfig.robot.height;

        public MaxHandWriteControl(MaxHandWriteWindow parent, string name, List<RobotPoint> points)
        {
            InitializeComponent();
            m_parent = parent;
            m_points = points;
            stuName.Text = name;
            // 进度条的值变化时缩放笔迹，100 为原大小
            m_parent.controlBar.progress.changeNotify = ScaleChangeNotify;
        }

        private void ScaleChangeNotify(double value)
        {
            // Example: a value of 150 scales both axes by 1.5. X and Y are set together so the ink
            // keeps its shape.
            sfr.ScaleX = value / 100;
            sfr.ScaleY = value / 100;
        }

        /// <summary>
        /// 窗口在显示笔迹时设好控制栏后，这里加上放大按钮（回放时窗口再去掉）。
        /// 每次切回笔迹都会新建这个控件，所以只在第一次加载时画。没有笔迹（null）时什么也不画。
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 放大按钮排在最后，不和其他按钮交换列，回放时去掉它不影响其他按钮
            Tool.AddStyleTypeWithSorted(m_parent.controlBar, StyleType.EXPAND, "01234");
            // Loaded can fire again after the control is re-added. Returning here avoids drawing
            // the strokes twice, while the expand button above is still added on every load.
            if (drawing != null)
                return;
            drawing = new Drawing(drawCanvas, Angle._270, m_nDeviceW, m_nDeviceH, 0, 270);
            if (m_points == null)
                return;
            foreach (RobotPoint p in m_points)
            {
                drawing.recvData(p.bIndex, p.bPenStatus, p.bx, p.by, p.bPress);
            }
        }

        private void btnReplay_Click(object sender, RoutedEventArgs e)
        {
            // With no handler set, the button does nothing.
            if (jump != null)
                jump("go_replay");
        }
    }
}
