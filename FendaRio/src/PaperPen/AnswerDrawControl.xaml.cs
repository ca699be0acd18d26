/*
 * Shows one student's answer card and keeps that student's pen points in two forms. remData
 * gathers every point for display, and SendPoint turns a snapshot of it into a one-step
 * processPoints list that it queues for recognition. Live points arrive through OnUpdatePoint and
 * are appended and drawn at once, while DrawPoints replaces the whole set. Status text goes
 * through the PaperPenModel in DataContext, and CheckedConverter maps that model's string
 * IsChecked flag to a checkbox.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FendaRio.Common;
using FendaRio.Models;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 一个学生的答题卡片：姓名、状态、用时、评星，以及学生笔迹的缩略图（作答时实时绘制）。
    /// DataContext是该学生的PaperPenModel。
    /// </summary>
    public partial class AnswerDrawControl : UserControl
    {
        /// <summary>
        /// 学生当前的全部笔点
        /// </summary>
        public List<RobotPoint> remData = new List<RobotPoint>();

        /// <summary>
        /// 作答步骤，每一项是一个List&lt;RobotPoint&gt;，最后一项是完整的作答
        /// </summary>
        public List<object> processPoints = new List<object>();

        /// <summary>
        /// 卡片所属的题目
        /// </summary>
        public ClassPackageModel DataPackage { get; private set; }

        private Drawing drawing = null;

        public AnswerDrawControl()
        {
            InitializeComponent();
            // Uses the same rotation, device size and offsets as the enlarged and replay views, so
            // a student's strokes look the same in all three.
            drawing = new Drawing(drawCanvas, Angle._270, App.gIniConfig.robot.width, App.gIniConfig.robot.height, 0, 270);
        }

        public void GetDataPack(ClassPackageModel model)
        {
            DataPackage = model;
        }

        /// <summary>
        /// 实时收到学生的一个笔点
        /// </summary>
        public void OnUpdatePoint(string uid, RobotPoint point)
        {
            // Points are kept in arrival order, so remData holds the full sequence that SendPoint
            // later snapshots.
            remData.Add(point);
            drawing.recvData(point.bIndex, point.bPenStatus, point.bx, point.by, point.bPress);
        }

        /// <summary>
        /// 画出学生的整份笔迹，替换原有的
        /// </summary>
        public void DrawPoints(string uid, List<RobotPoint> points)
        {
            // Copies the list, so later OnUpdatePoint calls do not change the caller's list.
            remData = new List<RobotPoint>(points);
            // Clearing the strokes also makes Drawing start a new polyline for the next point,
            // because the old one is no longer a child of myControl.
            drawing.myControl.Children.Clear();
            foreach (RobotPoint p in points)
                drawing.recvData(p.bIndex, p.bPenStatus, p.bx, p.by, p.bPress);
        }

        /// <summary>
        /// 学生交卷（"stop"）或老师收取（"allstop"）：把笔迹作为识别结果排进AnsID的点队列，
        /// StuAnswerControl取出后送去识别和提交
        /// </summary>
        public void SendPoint(string ansId, string type)
        {
            PaperPenModel model = DataContext as PaperPenModel;
            // Without a PaperPenModel there is no student uid, so nothing is queued.
            if (model == null) return;
            // A copy of remData, so points that arrive after the stop do not change what is
            // recognized. The single step is also the last step, which replay treats as the
            // complete answer.
            processPoints = new List<object> { new List<RobotPoint>(remData) };
            RegResult r = new RegResult(ansId, model.Uid, processPoints);
            // The key ansId:uid names the student within this answer. The pack is queued under
            // ansId, so all students of one answer share one queue.
            CmdMessagePack pack = new CmdMessagePack(GetType(), typeof(StuAnswerControl), ansId + ":" + model.Uid, r);
            // The result keeps a reference back to the pack that carries it.
            r.MsgPack = pack;
            PackPointTool.Enqueue(ansId, pack);
            logHelper.Info(GetType(), ansId + ":" + model.Uid + " " + type + "，笔点数：" + remData.Count);
        }

        /// <summary>
        /// 已提交：显示状态和用时；text不为空时作为状态文字
        /// </summary>
        public void UpdateSubmit(string text)
        {
            SetStatus(text);
            Rec.Visibility = Visibility.Visible;
            TakeTime.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 未提交、收取或批阅中：只显示状态；text不为空时作为状态文字
        /// </summary>
        public void UpdateUnSubmit(string text)
        {
            SetStatus(text);
            Rec.Visibility = Visibility.Collapsed;
            TakeTime.Visibility = Visibility.Collapsed;
        }

        private void SetStatus(string text)
        {
            PaperPenModel model = DataContext as PaperPenModel;
            // Null or empty text leaves the current status unchanged.
            if (model != null && !string.IsNullOrEmpty(text))
                model.Status = text;
        }
    }

    /// <summary>
    /// PaperPenModel.IsChecked（"true"/"false"）与勾选框之间的转换
    /// </summary>
    public class CheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool b;
            // bool.TryParse ignores case, so "True" and "true" both check the box; null or any
            // other text leaves it unchecked.
            return value != null && bool.TryParse(value.ToString(), out b) && b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true bool writes "true"; false or null writes "false".
            return (value as bool? == true) ? "true" : "false";
        }
    }
}
