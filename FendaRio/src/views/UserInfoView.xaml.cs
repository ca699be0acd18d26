/*
 * Shows the user data held in App.publicUserData.userInfo, including avatar, name, account,
 * counts, school and phone. The control sits inside a NameListBackground window that it creates
 * and adds itself to as a child of that window's canvas. Show raises that host window topmost. The
 * close button closes the host on a mouse press, or on a touch that leaves after touching down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using log4net.Core;
using FendaRio.Protocol;
using FendaRio.Common;

namespace FendaRio.views
{
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// Host window, created together with this control, so each UserInfoView gets its own.
        /// </summary>
        private Controls.NameListBackground back = new Controls.NameListBackground();
        
        public UserInfoView(WindowCourse p)
        {
            InitializeComponent();
            if (p != null)
                back.Owner = p;

            Init();
        }


        private void Init()
        {
            RetUserInfo retUserInfo = App.publicUserData.userInfo;
            userName.Text = retUserInfo.data.realName;

            
            string header = Tool.GetUserHeaderImage();
          
            // An empty result keeps the XAML default picture; any other value must be an absolute
            // URI, or the Uri constructor throws.
            if (header != "")
                userPic.Source = new BitmapImage(new Uri(header, UriKind.Absolute));
            
            number.Text = retUserInfo.data.userAccount;
            flower.Text = "鲜花：" + retUserInfo.data.flowerNum;
            peas.Text = "翼豆：" + retUserInfo.data.creditNum;
            school.Text = retUserInfo.data.school;
            phone.Text = retUserInfo.data.phone;

            // Centres the control on the host canvas using the primary screen size and this
            // control's Width and Height.
            Canvas.SetLeft(this, (SystemParameters.PrimaryScreenWidth - this.Width) / 2);//窗口显示位置X轴
            Canvas.SetTop(this, (SystemParameters.PrimaryScreenHeight - this.Height) / 2);//窗口显示位置Y轴

            back.can.Children.Add(this);
        }

        private void close_MouseDown(object sender, EventArgs e)
        {
            back.Close();
        }

        public void Show()
        {
            back.Topmost = true;
            back.Show();
            back.SetTimeTopmost();
        }

        private bool bTouchClose = false;
        /// <summary>
        /// A touch close needs a TouchDown and then a TouchLeave on the button; the flag is cleared
        /// after every leave.
        /// </summary>
        private void close_TouchDown(object sender, TouchEventArgs e)
        {
            bTouchClose = true;
        }

        private void close_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bTouchClose == true)
            {
                back.Close();
            }
            bTouchClose = false;
        }

    }
}
