/*
 * Brief popup that shows a student's name and the red flags they just received, then closes itself
 * two seconds after ShowWindow.
 */
using FendaRio.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;

namespace FendaRio.views.Reward
{
    /// <summary>
    /// 个人奖励成功后的提示：学生名字和这次得到的红旗数量，两秒后关闭
    /// </summary>
    public partial class ShowRewardControl : Window
    {
        DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(2) };

        public ShowRewardControl(StudentInfoViewModel vm)
        {
            InitializeComponent();
            userName.Text = vm.Username;
            flag.Source = FlagTool.GetImage(ImgFlag.RED);
            flagNum.Text = "+" + vm.OneTimeAwarded;
            // The timer is stopped before Close so the tick fires only once.
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Close();
            };
        }

        public void ShowWindow()
        {
            Show();
            // The countdown only starts here, so showing the window any other way never closes it
            // automatically.
            timer.Start();
        }
    }
}
