/*
 * Shows a message box on its own NameListBackground overlay window and records which button closed
 * it in a static result. ShowMessage builds the box, fills in its texts, centres it on the primary
 * screen and shows the overlay, and a click outside the box makes it shiver. Each button stores
 * its result in m_clickStatus and then calls close, which closes the overlay. The overlay's Closed
 * event then runs GetResult, so GetResult can read this box's choice through GetStatus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FendaRio.Common;
using FendaRio.Controls;
using System.Windows.Threading;



namespace FendaRio.views
{
    public partial class WelnetorMessageBox : UserControl
    {
        /// <summary>
        /// Static, so all boxes share one result, overwritten by whichever box was closed last.
        /// </summary>
        private static MessageBoxResult m_clickStatus;

        public NotifyCloseWindow close;
        /// <summary>
        /// Refers to the most recently created box.
        /// </summary>
        public static WelnetorMessageBox welnetorBox = null;


        public delegate void NotifyCloseWindow();
        public delegate void GETRESULT();

        public  GETRESULT GetResult;

        public string TextblockText
        {
            set
            { m_content.Text = value; }
            get
            { return m_content.Text; }
        }
        /// <summary>
        /// A null text hides Cancel and moves OK to x = 175, which leaves a single-button box.
        /// </summary>
        public string TextLeftBtn
        {
            set
            {
                if(value == null)
                {
                    btnCancel.Visibility = Visibility.Collapsed;
                    Canvas.SetLeft(btnOK, 175);
                }
                else
                    btnCancel.Content = value;
            }
            get
            {
                return btnCancel.Content.ToString();
            }
        }


        public string TextRightBtn
        {
            set
            {
                btnOK.Content = value;
            }
            get
            {
                return btnOK.Content.ToString();
            }
        }

        public static MessageBoxResult GetStatus()
        {
            return m_clickStatus;

        }

        /// <summary>
        /// Returns m_clickStatus as it stands when bg.Show returns. This box's choice is stored
        /// only when a button is pressed, so a caller that needs it reads GetStatus from GetResult.
        /// </summary>
        public static MessageBoxResult ShowMessage( string msg, string rightBtnText = "确认",
            string leftBtnText = "取消", int top = 0, string titleText = "")
        {
            NameListBackground bg = new NameListBackground();
            WelnetorMessageBox thisWindow = new WelnetorMessageBox();
            welnetorBox = thisWindow;
            thisWindow.TextblockText = msg;
            thisWindow.TextLeftBtn = leftBtnText;
            thisWindow.TextRightBtn = rightBtnText;

            if(!string.IsNullOrEmpty(titleText))
            {
                thisWindow.m_title.Visibility = Visibility.Visible;
                thisWindow.m_title.Text = titleText;
            }

            // Long messages get a wider text area: a 40-character message wraps at 340, while a
            // 20-character one wraps at 227.
            if (msg.Length >= 30)
            {
                thisWindow.m_content.MaxWidth = 340;
            }
            else
            {
                thisWindow.m_content.MaxWidth = 227;
            }


            thisWindow.MouseLeftButtonDown += thisWindow.handwriteControl_MouseLeftButtonDown;
            // Together, close and bg.Closed chain a press to GetResult: the button handler sets
            // m_clickStatus, close shuts the overlay, and Closed calls GetResult if it is set.
            thisWindow.close += () =>
            {
                bg.Close();
            };

            bg.Closed += (sender, e) =>
            {
                if (thisWindow.GetResult != null) thisWindow.GetResult();


            };

            bg.can.Children.Add(thisWindow);

            // Centres the box using the primary screen's size and the box's own Width and Height.
            Canvas.SetLeft(thisWindow, (System.Windows.SystemParameters.PrimaryScreenWidth - thisWindow.Width) / 2);
            Canvas.SetTop(thisWindow, (System.Windows.SystemParameters.PrimaryScreenHeight - thisWindow.Height) / 2);

            bg.can.MouseLeftButtonDown += thisWindow.can_MouseLeftButtonDown;
            bg.Topmost = true;

            bg.Show();
            bg.SetTimeTopmost();


            return m_clickStatus;
        }

        private void handwriteControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Makes only the first WelnetorMessageBox on the canvas shiver, then stops.
        /// </summary>
        void can_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas can = sender as Canvas;

            int nSize = can.Children.Count;

            for (int i = 0; i < nSize; i++)
            {
                WelnetorMessageBox _itemControl = can.Children[i] as WelnetorMessageBox;
                if (_itemControl != null)
                {

                    _itemControl.Action();
                    break;
                }
            }
        }

        public void Action()
        {
            Tool.WindowShiver(this, this.Width / 2, this.Height / 2);
        }

        public WelnetorMessageBox()
        {
            InitializeComponent();
        }
        bool bTouchDownOk = false;
        bool bTouchDownCancel = false;

        void ClickCanel(object sender, EventArgs e)
        {
            m_clickStatus = MessageBoxResult.Cancel;
            close();

        }

        void ClickOk(object sender, RoutedEventArgs e)
        {
            m_clickStatus = MessageBoxResult.OK;

            close();

        }



        /// <summary>
        /// Dismisses the box with MessageBoxResult.None, a result distinct from either button's.
        /// </summary>
        private void Image_MouseDown(object sender, EventArgs e)
        {
            m_clickStatus = MessageBoxResult.None;

            close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void BtnOK_TouchDown(object sender, TouchEventArgs e)
        {
            bTouchDownOk = true;
        }

        /// <summary>
        /// Each button keeps its own touch flag, so a touch counts as a press only if it started on
        /// that same button; the flag resets on every leave.
        /// </summary>
        private void BtnOK_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bTouchDownOk)
            {
                m_clickStatus = System.Windows.MessageBoxResult.OK;
                close();
            }
            bTouchDownOk = false;
        }

        private void BtnCancel_TouchDown(object sender, TouchEventArgs e)
        {
            bTouchDownCancel = true;
        }

        private void BtnCancel_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bTouchDownCancel)
            {
                m_clickStatus = System.Windows.MessageBoxResult.Cancel;
                close();
            }
            bTouchDownCancel = false;
        }
    }
}
