/*
 * Replays a student's answer stroke by stroke. The constructor uses ReplayStep to split the last
 * of the answer steps into strokes, and a timer then draws one stroke per tick onto a Drawing
 * until all are shown. Start and Stop use bPlaying to keep BEGIN_DRAW and END_DRAW paired, so
 * every begin is followed by exactly one end whether the replay finishes, restarts or the control
 * unloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// MaxReplayControl.xaml 的交互逻辑
    /// 按书写顺序一笔一笔回放学生的作答笔迹。
    /// 回放期间发 CLOCK "BEGIN_DRAW" 让作答界面暂停实时画点，结束、重播前或切走时发 "END_DRAW" 恢复。
    /// </summary>
    public partial class MaxReplayControl : UserControl
    {
        public delegate void GoJump(string msg);
        /// <summary>
        /// 回到笔迹（"go_handwrite"）
        /// </summary>
        public GoJump jump;

        /// <summary>
        /// Computed once in the constructor, so every restart replays the same strokes.
        /// </summary>
        private List<List<RobotPoint>> strokes = null;
        /// <summary>
        /// Index of the next stroke to draw; it is also the count shown in stepText.
        /// </summary>
        private int nStep = 0;
        /// <summary>
        /// True between a sent BEGIN_DRAW and its matching END_DRAW.
        /// </summary>
        private bool bPlaying = false;
        private Drawing drawing = null;
        private DispatcherTimer timer = new DispatcherTimer();
        int m_nDeviceW = App.gIniConfig.robot.width;
        int m_nDeviceH = App.gIniConfig.robot.height;

        public MaxReplayControl(string name, List<object> allpoints)
        {
            InitializeComponent();
            stuName.Text = name;
            strokes = ReplayStep.GetStrokes(allpoints);
            // 每 300 ms 画一笔
            timer.Interval = TimeSpan.FromMilliseconds(300);
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// 每次切到回放都会重新加载，从头回放。
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (drawing == null)
                drawing = new Drawing(drawCanvas, Angle._270, m_nDeviceW, m_nDeviceH, 0, 270);
            Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void Start()
        {
            // Stopping first sends END_DRAW for a replay that is still running, so a restart never
            // leaves two BEGIN_DRAW messages open.
            Stop();
            drawing.myControl.Children.Clear();
            nStep = 0;
            stepText.Text = "0/" + strokes.Count;
            bPlaying = true;
            SendClock("BEGIN_DRAW");
            timer.Start();
        }

        private void Stop()
        {
            timer.Stop();
            if (bPlaying)
            {
                bPlaying = false;
                SendClock("END_DRAW");
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Example with 5 strokes: ticks 1 to 5 draw them and show 1/5 to 5/5. Tick 6 finds
            // nStep equal to 5 and stops, about 1.8 s after Start.
            if (nStep >= strokes.Count)
            {
                Stop();
                return;
            }
            foreach (RobotPoint p in strokes[nStep])
            {
                drawing.recvData(p.bIndex, p.bPenStatus, p.bx, p.by, p.bPress);
            }
            nStep++;
            stepText.Text = nStep + "/" + strokes.Count;
        }

        private void SendClock(string msg)
        {
            // The payload is the message text itself, and it is sent under the CLOCK token.
            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(StuAnswerControl), "", msg);
            Messenger.Default.Send<CmdMessagePack>(pack, "CLOCK");
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (jump != null)
                jump("go_handwrite");
        }
    }

    /// <summary>
    /// 回放的步骤。作答的步骤集合里最后一步是完整的作答笔迹（和放大笔迹显示的一样），
    /// 按书写顺序拆成一笔一笔：从落笔（0x11）开始，到紧跟着的抬笔点（0x10、0x00）为止，抬笔点也放进这一笔，
    /// 画的时候由它结束这一笔。不在一笔里的抬笔点不要。
    /// </summary>
    public static class ReplayStep
    {
        public static List<List<RobotPoint>> GetStrokes(List<object> allpoints)
        {
            List<List<RobotPoint>> strokes = new List<List<RobotPoint>>();
            // An empty step list gives no strokes.
            if (allpoints.Count < 1)
                return strokes;
            // 最后一步不是 List<RobotPoint> 时 as 得到 null，没有可回放的笔迹
            List<RobotPoint> last = allpoints[allpoints.Count - 1] as List<RobotPoint>;
            if (last == null)
                return strokes;
            List<RobotPoint> stroke = null;
            // Example: the statuses 0x10, 0x11, 0x11, 0x10, 0x00, 0x11 give two strokes, [0x11,
            // 0x11, 0x10] and [0x11]. The leading 0x10 and the 0x00 are dropped.
            foreach (RobotPoint p in last)
            {
                if (p.bPenStatus == 0x11)
                {
                    // A down point that follows a pen-up begins a new stroke; consecutive down
                    // points extend the current one.
                    if (stroke == null)
                    {
                        stroke = new List<RobotPoint>();
                        strokes.Add(stroke);
                    }
                    stroke.Add(p);
                }
                else if (stroke != null)
                {
                    // The pen-up point closes the stroke, so recvData ends the polyline when the
                    // stroke is replayed.
                    stroke.Add(p);
                    stroke = null;
                }
            }
            return strokes;
        }
    }
}
