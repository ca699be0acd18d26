/*
 * Shows a popup of practice-type buttons (single choice, multiple choice, handwriting) above a
 * course toolbar column and starts or reopens an in-class practice. The constructor builds a
 * NameListBackground window, puts this control on its canvas and shows it. The Loaded handler
 * reads the RandomAnswerViewModel from the course window's tips. When a practice is already
 * pushed, it swaps the matching button for its selected variant and can show a local tip. Button
 * presses either start a new practice through PenRandomChoice or PenWritingTempSubject, or reopen
 * the pushed one. Closing the popup restores the course window's tip when the practice window is
 * hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FendaRio.Common;
using FendaRio.ViewModel;
using Point = System.Windows.Point;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 笔开题随堂练习
    /// </summary>
    public partial class PenAnswerControl : UserControl
    {
        /// <summary>
        /// Popup window that hosts this control; it is created in the constructor and closed by
        /// CloseParent.
        /// </summary>
        public NameListBackground parent = null;

        private views.WindowCourse m_winCourse;
        private Image imageDown = null;
        private PenWritingTempSubject penWritingControl = null;
        private PenRandomChoice choice = null;

        // 记录首次触摸事件
        private bool bChoiceTouchDown = false;
        /// <summary>
        /// Both flags are set on TouchDown and read on TouchLeave, so the mouse event WPF raises
        /// from the same touch does not run the action a second time.
        /// </summary>
        private bool bTipsTouchDown = false;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="winCourse">课程界面</param>
        public PenAnswerControl(views.WindowCourse winCourse, PositionInfo info)
        {
            InitializeComponent();

            m_winCourse = winCourse;
            // This is the course window's writing control; OnChoice replaces it on both sides so
            // later popups see the new one.
            penWritingControl = m_winCourse.penWritingControl;

            parent = new NameListBackground();
            parent.can.Children.Add(this);
            parent.Owner = winCourse;
            if (info != null)
            {
                imageDown = info.downImg;
                // Puts the control's centre over the column's centre, shifted 7 left; e.g. point.X
                // 400, Width 300, colWid 80 gives 400 - 150 + 40 - 7 = 283.
                Canvas.SetLeft(this, info.point.X - Width / 2 + info.colWid / 2 - 7);
                Canvas.SetBottom(this, 63);
            }

            // Clicking or touching the backdrop outside the control dismisses the popup and brings
            // back the course tip if it applies.
            parent.back.MouseLeftButtonDown += (sender, e) =>
            {
                CloseParent();
                ShowWincourseTips();
            };
            parent.back.TouchDown += (sender, e) =>
            {
                CloseParent();
                ShowWincourseTips();
            };

            parent.Show();

            //调整窗口Topmost属性

            parent.SetTimeTopmost();
        }

        private void CloseParent()
        {
            // imageDown is null when no PositionInfo was given; otherwise its source is reset as
            // the popup closes.
            if (imageDown != null)
                imageDown.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/箭头下_白.png", UriKind.RelativeOrAbsolute));
            parent.Close();
        }

        // 任务TIP显示
        void Init()
        {
            tips.Visibility = Visibility.Hidden;

            // 测试解读点击
            tips.evClickThis += () =>
            {
                if (!bTipsTouchDown)
                    OpenClassingTest();
            };

            // The course window's tip is hidden while this popup is open; ShowWincourseTips
            // decides whether to restore it.
            m_winCourse.tips.Visibility = Visibility.Collapsed;
            RandomAnswerViewModel model = m_winCourse.tips.DataContext as RandomAnswerViewModel;
            // With no model, the buttons keep their XAML state and tips.DataContext stays unset.
            if (model == null) return;

            if (model.StatusType == TEMP_STATUS_TYPE.HasPush)
            {
                bool isOpenn = false;
                Point pt = new Point(0,0);
                if (model.PracticeType == Protocol.PRACTICE_TYPE.SINGLE)
                {
                    sel_singleChoice.Visibility = Visibility.Visible;
                    singleChoice.Visibility = Visibility.Collapsed;

                    // The unselected button is collapsed, but its position is still used to place
                    // the tip over that column.
                    pt = singleChoice.TranslatePoint(new Point(), grid);

                    // The tip is only shown if the practice window is not already on screen.
                    if (!(m_winCourse.penChoice.Visibility == Visibility.Visible))
                        isOpenn = true;
                }
                else if (model.PracticeType == Protocol.PRACTICE_TYPE.MULTICHOICE)
                {
                    sel_multiChoice.Visibility = Visibility.Visible;
                    multiChoice.Visibility = Visibility.Collapsed;

                    pt = multiChoice.TranslatePoint(new Point(), grid);

                    if (!(m_winCourse.penChoice.Visibility == Visibility.Visible))
                        isOpenn = true;
                }
                else if (model.PracticeType == Protocol.PRACTICE_TYPE.HANDWRITE)
                {
                    sel_writing.Visibility = Visibility.Visible;
                    writing.Visibility = Visibility.Collapsed;

                    pt = writing.TranslatePoint(new Point(), grid);

                    // For handwriting, both the writing window and its maxControl must be hidden;
                    // a null maxControl leaves the tip hidden.
                    if (penWritingControl != null && penWritingControl.win.Visibility != Visibility.Visible)
                    {
                        if (penWritingControl.win.maxControl != null && penWritingControl.win.maxControl.Visibility != Visibility.Visible)
                            isOpenn = true;
                    }
                }

                tips.DataContext = model;
                if (isOpenn)
                    tips.Visibility = Visibility.Visible;

                // Centres the tip over the button, shifted 45 right; e.g. pt.X 120, tips.Width 200
                // gives 120 - 100 + 45 = 65.
                Canvas.SetLeft(tips, pt.X - tips.Width / 2 + 45);
                Canvas.SetBottom(tips, 78);
            }
            else
            {
                // No practice is pushed, so every type shows its normal, startable button.
                tips.Visibility = Visibility.Hidden;
                if (model.PracticeType == Protocol.PRACTICE_TYPE.SINGLE)
                {
                    sel_singleChoice.Visibility = Visibility.Collapsed;
                    singleChoice.Visibility = Visibility.Visible;
                }
                else if (model.PracticeType == Protocol.PRACTICE_TYPE.MULTICHOICE)
                {
                    sel_multiChoice.Visibility = Visibility.Collapsed;
                    multiChoice.Visibility = Visibility.Visible;
                }
                else if (model.PracticeType == Protocol.PRACTICE_TYPE.HANDWRITE)
                {
                    sel_writing.Visibility = Visibility.Collapsed;
                    writing.Visibility = Visibility.Visible;
                }
            }
        }

        //判断是否还有没义务没有点击开始上课
        private bool JudgeNoClassing()
        {
            // The popup closes whatever the result, so a refusal leaves only the toast and the
            // restored course tip.
            CloseParent();
            RandomAnswerViewModel model = tips.DataContext as RandomAnswerViewModel;
            // tips.DataContext is only set in Init's pushed branch, so without a pushed practice
            // the check passes.
            if (model != null && model.StatusType == TEMP_STATUS_TYPE.HasPush)
            {
                CommonToast toast = new CommonToast();
                toast.Topmost = true;
                toast.Owner = m_winCourse;
                toast.ShowToastWarn("有习题未收取，暂不支持发布");
                ShowWincourseTips();
                return false;
            }
            return true;
        }

        private void CloseOldWin()
        {
            // When a maximised control exists, it is closed through CallClose instead of closing
            // the window directly.
            if (penWritingControl != null && penWritingControl.win != null)
            {
                if (penWritingControl.win.maxControl != null)
                    penWritingControl.win.maxControl.CallClose();
                else
                    penWritingControl.win.Close();
            }

            if (m_winCourse.penChoice != null)
            {
                if (m_winCourse.penChoice.maxWin != null)
                    m_winCourse.penChoice.maxWin.CallClose();
                else
                    m_winCourse.penChoice.CloseWin();
            }
        }

        private void Choice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A touch already set the flag, so the mouse event promoted from it is skipped;
            // Choice_TouchLeave runs the action instead.
            if (!bChoiceTouchDown)
                OnChoice(sender);

            e.Handled = true;
        }

        private void OnChoice(object sender)
        {
            if (sender == singleChoice)
            {
                if (JudgeNoClassing())
                {
                    // A new practice starts only after the pushed check passes and the previous
                    // practice windows are closed.
                    CloseOldWin();
                    choice = new PenRandomChoice(m_winCourse, Protocol.PRACTICE_TYPE.SINGLE);
                }
            }
            else if (sender == sel_singleChoice)
            {
                OpenClassingTest();
            }
            else if (sender == multiChoice)
            {
                if (JudgeNoClassing())
                {
                    CloseOldWin();
                    choice = new PenRandomChoice(m_winCourse, Protocol.PRACTICE_TYPE.MULTICHOICE);
                }
            }
            else if (sender == sel_multiChoice)
            {
                OpenClassingTest();
            }
            else if (sender == writing)
            {
                if (JudgeNoClassing())
                {
                    CloseOldWin();
                    penWritingControl = new PenWritingTempSubject(m_winCourse, Protocol.PRACTICE_TYPE.HANDWRITE);
                    // Stored on the course window as well, so ShowWincourseTips and later popups
                    // use the new writing control.
                    m_winCourse.penWritingControl = penWritingControl;
                }
            }
            else if (sender == sel_writing)
            {
                OpenClassingTest();
            }
        }

        private void ShowWincourseTips()
        {
            //判断是否有随堂练习
            if (tips.Visibility == Visibility.Visible)
            {
                // Restores the course tip only when the pushed practice's own window (writing, or
                // else choice) is hidden.
                if (sel_writing.Visibility == Visibility.Visible && penWritingControl != null && penWritingControl.win.Visibility != Visibility.Visible)
                {
                    if (penWritingControl.win.maxControl != null && penWritingControl.win.maxControl.Visibility != Visibility.Visible)
                        m_winCourse.tips.Visibility = Visibility.Visible;
                }
                else if (m_winCourse.penChoice != null)
                {
                    if (m_winCourse.penChoice.Visibility != Visibility.Visible)
                        m_winCourse.tips.Visibility = Visibility.Visible;
                }
            }
        }

        //鼠标悬停样式
        private void Column_MouseMove(object sender, MouseEventArgs e)
        {
            //鼠标悬停变色
            Border column = sender as Border;
            if (column != null)
            {
                if (column.IsMouseOver)
                {
                    SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(66, 72, 84));
                    column.Background = brush;
                }
            }
        }

        //鼠标离开样式
        private void Column_MouseLeave(object sender, MouseEventArgs e)
        {
            Border column = sender as Border;
            if (column != null)
            {
                SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(38, 41, 47));
                column.Background = brush;
            }
        }

        private void OpenClassingTest()
        {
            RandomAnswerViewModel model = tips.DataContext as RandomAnswerViewModel;
            // Only a pushed practice is reopened; otherwise the popup stays open and nothing
            // happens.
            if (model.StatusType == TEMP_STATUS_TYPE.HasPush)
            {
                CloseParent();
                if (model.PracticeType == Protocol.PRACTICE_TYPE.HANDWRITE)
                {
                    if (penWritingControl != null)
                    {
                        penWritingControl.win.Show();
                        // Brings the existing handwriting window back instead of creating a new
                        // one.
                        Tool.SetTimeTopmost(penWritingControl.win);
                    }
                }
                else
                {
                    // Choice practices are reopened through the course window.
                    m_winCourse.CreatePenChoice(null, null);
                }
            }
        }

        private void Choice_TouchDown(object sender, TouchEventArgs e)
        {
            bChoiceTouchDown = true;
            e.Handled = true;
        }

        private void Choice_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bChoiceTouchDown)
            {
                // The flag is cleared before OnChoice, so a refusal toast or new window cannot
                // leave it stuck.
                bChoiceTouchDown = false;
                OnChoice(sender);
            }

            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void Tips_TouchDown(object sender, TouchEventArgs e)
        {
            bTipsTouchDown = true;
            e.Handled = true;
        }

        private void Tips_TouchLeave(object sender, TouchEventArgs e)
        {

            if (bTipsTouchDown)
            {
                // The test opens before the flag is cleared, so a promoted mouse click raised
                // meanwhile is still ignored by the evClickThis handler.
                OpenClassingTest();
                bTipsTouchDown = false;
            }

            e.Handled = true;
        }
    }
}
