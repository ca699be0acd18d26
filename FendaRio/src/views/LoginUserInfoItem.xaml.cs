using System.Windows;
using System.IO;
using System.Windows.Controls;

namespace FendaRio.views
{
    /// <summary>
    /// LoginUserInfoItem.xaml 的交互逻辑
    /// </summary>
    public partial class LoginUserInfoItem : UserControl
    {
        public LoginTeaItemData data = null;
        public LoginUserInfoItem(LoginTeaItemData d)
        {
            InitializeComponent();
            // File.Exists also returns false for null or empty paths, so those get the default
            // picture too; this changes the caller's object itself.
            if (!File.Exists(d.PicPath)) d.PicPath = "/Res/images/MainViews/默认头像.png";
            data = d;
            this.DataContext = data;
        }
    }

    public class LoginTeaItemData
    {
        public string Name { get; set; }
        public string PicPath { get; set; }
        public string Account { get; set; }
        public string SchoolId { get; set; }
        public string SchoolName { get; set; }

    }
}
