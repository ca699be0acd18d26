/*
 * Shows a pop-up panel for choosing single- or multiple-choice practice, hosted in a
 * NameListBackground window that the course window owns. The constructor builds the host window,
 * places the panel over the clicked column, and closes it when the background is clicked or
 * touched. On load, Init reads the course window's tip model: after a push it swaps in the "sel_"
 * items and may show a local tip, otherwise it shows the plain items. Picking a plain item tries
 * to open a TempSubject. Picking a "sel_" item or the tip brings the running practice back.
 */
using FendaRio.Common;
using FendaRio.Protocol;
using FendaRio.views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// PadAnswerControl.xaml 的交互逻辑
    /// </summary>
    public partial class PadAnswerControl : UserControl
    {
        /// <summary>
        /// Host window created by the constructor; the panel lives in its canvas, and CloseParent
        /// closes it.
        /// </summary>
        public NameListBackground parent = null;
        WindowCourse m_winCourse = null;
        /// <summary>
        /// Arrow image taken from PositionInfo; CloseParent sets it back to the down-arrow
        /// resource.
        /// </summary>
        Image imageDown = null;
        /// <summary>
        /// Set only by CreateTempWindow in this control, and read by OpenClassingTest to show that
        /// window again.
        /// </summary>
        TempSubject tmpSubject = null;

        public PadAnswerControl(WindowCourse winCourse, PositionInfo info)
        {
            InitializeComponent();
            m_winCourse = winCourse;
            parent = new NameListBackground();
            // The panel must be a child of the host's canvas so that Canvas.SetLeft and
            // Canvas.SetBottom below position it.
            parent.can.Children.Add(this);
            parent.Owner = winCourse;
            // A click on the dimmed background dismisses the panel and, if the local tip was
            // showing, shows the course window's tip again.
            parent.back.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                CloseParent();
                ShowWincourseTips();
            };
            parent.back.TouchDown += (object sender, TouchEventArgs e) =>
            {
                CloseParent();
                ShowWincourseTips();
            };
            if (info != null)
            {
                imageDown = info.downImg;
                // Centres the panel over the column and shifts it 7 left; e.g. point.X=200,
                // Width=300, colWid=80 gives 200-150+40-7=83. Width must be a number here, not
                // NaN.
                Canvas.SetLeft(this, info.point.X - Width / 2 + info.colWid / 2 - 7);
                Canvas.SetBottom(this, 63);
            }
            // The host is shown before SetTimeTopmost is applied to it.
            parent.Show();
            parent.SetTimeTopmost();

        }
        private void CloseParent()
        {
            if (imageDown != null)
                imageDown.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/箭头下_白.png", UriKind.RelativeOrAbsolute));
            parent.Close();
        }

        /// <summary>
        /// Runs from UserControl_Loaded and syncs the panel with the course window's tip state.
        /// </summary>
        public void Init()
        {
            tips.Visibility = Visibility.Hidden;
            // Clicking the local tip closes the panel only after a push, then brings back any
            // current PractisingSubject.
            tips.evClickThis += () =>
            {
                // tips.DataContext is assigned only in the pushed branch below.
                ViewModel.RandomAnswerViewModel model = tips.DataContext as ViewModel.RandomAnswerViewModel;
                if (model.StatusType == ViewModel.TEMP_STATUS_TYPE.HasPush)
                {
                    this.Visibility = Visibility.Hidden;
                    CloseParent();
                }
                PractisingSubject subject = PractisingSubject.GetCurrentInstance();
                if (subject != null)
                {
                    subject.Show();
                    Tool.SetTimeTopmost(subject);
                }
            };

            // The course window's tip is hidden while this panel is open, and ShowWincourseTips
            // restores it on dismissal.
            m_winCourse.tips.Visibility = Visibility.Hidden;
            ViewModel.RandomAnswerViewModel courseTipModel = m_winCourse.tips.DataContext as ViewModel.RandomAnswerViewModel;
            // With no model, every choice item keeps the visibility set in XAML.
            if (courseTipModel == null)
                return;
            if (courseTipModel.StatusType == ViewModel.TEMP_STATUS_TYPE.HasPush)
            {
                Point localPoint = new Point(0, 0);
                // After a push, the plain item for that practice type is swapped for its "sel_"
                // item. Its position relative to grid is kept to anchor the tip.
                switch (courseTipModel.PracticeType)
                {
                    case PRACTICE_TYPE.SINGLE:
                        sel_singleChoice.Visibility = Visibility.Visible;
                        singleChoice.Visibility = Visibility.Collapsed;
                        localPoint = singleChoice.TranslatePoint(new Point(0, 0), grid);
                        break;
                    case PRACTICE_TYPE.MULTICHOICE:
                        sel_multiChoice.Visibility = Visibility.Visible;
                        multiChoice.Visibility = Visibility.Collapsed;
                        localPoint = multiChoice.TranslatePoint(new Point(0, 0), grid);
                        break;
                }

                tips.DataContext = courseTipModel;

                // The local tip appears only when the practice window isn't already visible.
                if (PractisingSubject.GetCurrentInstanceVisible() != Visibility.Visible)
                {
                    tips.Visibility = Visibility.Visible;
                    // E.g. localPoint.X=120 and tips.Width=100 give 120-50+45=115.
                    Canvas.SetLeft(tips, localPoint.X - tips.Width / 2 + 45);
                    Canvas.SetBottom(tips, 78);
                }
            }
            else
            {
                tips.Visibility = Visibility.Hidden;
                switch (courseTipModel.PracticeType)
                {
                    case PRACTICE_TYPE.SINGLE:
                        sel_singleChoice.Visibility = Visibility.Collapsed;
                        singleChoice.Visibility = Visibility.Visible;
                        break;
                    case PRACTICE_TYPE.MULTICHOICE:
                        sel_multiChoice.Visibility = Visibility.Collapsed;
                        multiChoice.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Hands the tip back to the course window, but only if this panel was showing its own
        /// copy.
        /// </summary>
        private void ShowWincourseTips()
        {
            if (this.tips.Visibility == Visibility.Visible)
            {
                m_winCourse.tips.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set by a touch so the mouse handler skips. The choice then runs once, on TouchLeave.
        /// </summary>
        bool bChoiceTouchDown = false;
        private void Choice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!bChoiceTouchDown)
                OnChoice(sender);
            e.Handled = true;
        }

        private void OnChoice(object sender)
        {
            // Plain items start a new practice, and "sel_" items reopen the practice already
            // pushed.
            if (sender == singleChoice || sender == multiChoice)
            {
                CloseParent();
                PractisingSubject ps = PractisingSubject.GetCurrentInstance();
                TempSubject ts = TempSubject.GetCurrentInstance();
                Controls.TempItems.WritingSubject.MaxWritingWindow mww = Controls.TempItems.WritingSubject.MaxWritingWindow.GetCurrentInstance();
                PRACTICE_TYPE practiceType = (sender == singleChoice ? PRACTICE_TYPE.SINGLE : PRACTICE_TYPE.MULTICHOICE);

                // Any open writing window is closed before a new practice is attempted.
                if (mww != null)
                    mww.Close();
                // A practice in PULL status is closed, and both instances are read again. This
                // means only windows still current can block the new one.
                if (ps != null && ps.status == SubjectStatus.PULL)
                {
                    ps.Close();
                    ps = PractisingSubject.GetCurrentInstance();
                    ts = TempSubject.GetCurrentInstance();
                }

                CreateTempWindow(ps, ts, practiceType);

            }
            else if (sender == sel_singleChoice || sender == sel_multiChoice)
            {
                OpenClassingTest();
            }
        }

        private void OpenClassingTest()
        {
            ViewModel.RandomAnswerViewModel model = tips.DataContext as ViewModel.RandomAnswerViewModel;
            // model is read only when tmpSubject is set, because the && short-circuits; otherwise
            // tips may not carry a model yet.
            if ((tmpSubject != null) && (model.StatusType == ViewModel.TEMP_STATUS_TYPE.HasPush))
            {
                this.Visibility = Visibility.Hidden;
                CloseParent();
                tmpSubject.Visibility = Visibility.Visible;
            }

            PractisingSubject ps = PractisingSubject.GetCurrentInstance();
            if (ps != null)
            {
                ps.Show();
                CloseParent();
                Tool.SetTimeTopmost(ps);
            }
        }


        private void CreateTempWindow(PractisingSubject itemPractise, TempSubject itemTemp, PRACTICE_TYPE type)
        {
            // A new TempSubject is created only when neither a practice nor a temp window is
            // current. Otherwise the user gets a warning toast.
            if (itemPractise == null && itemTemp == null)
            {

                tmpSubject = new TempSubject(m_winCourse, type);
                tmpSubject.bg.Visibility = Visibility.Visible;
                tmpSubject.Show();

            }
            else
            {
                CommonToast ct = new CommonToast();
                ct.Owner = m_winCourse;
                ct.ShowToastWarn("有习题未收取，暂不支持发布");
                // After the warning, the course tip comes back unless the practice window is
                // visible.
                if(PractisingSubject.GetCurrentInstanceVisible() != Visibility.Visible)
                    m_winCourse.tips.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Highlights a column while the pointer is over it; Column_MouseLeave restores the darker
        /// colour.
        /// </summary>
        private void Column_MouseMove(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                if (border.IsMouseOver)
                {
                    Brush brush = new SolidColorBrush(Color.FromRgb(66, 72, 84));
                    border.Background = brush;
                }
            }
        }

        private void Column_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                Brush brush = new SolidColorBrush(Color.FromRgb(38, 41, 47));
                border.Background = brush;
            }
        }

        private void Choice_TouchDown(object sender, TouchEventArgs e)
        {
            bChoiceTouchDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the touch acts as the release, running the choice once and clearing the flag.
        /// </summary>
        private void Choice_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bChoiceTouchDown)
            {
                bChoiceTouchDown = false;
                OnChoice(sender);
            }
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
        /// <summary>
        /// Same touch flag pattern as bChoiceTouchDown, here for the tip, which opens the running
        /// practice on TouchLeave.
        /// </summary>
        bool bTipsTouchDown = false;
        private void Tips_TouchDown(object sender, TouchEventArgs e)
        {
            bTipsTouchDown = true;
            e.Handled = true;
        }

        private void Tips_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bTipsTouchDown)
            {
                OpenClassingTest();
                bTipsTouchDown = false;
            }
            e.Handled = true;
        }
    }
}
