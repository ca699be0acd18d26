/*
 * Code-behind that loads the control's XAML and keeps the userid and name of the student it was
 * built for.
 */
using System.Windows.Controls;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 单人匹配时的手写板列表：padId里每行一块空闲手写板，topIndex/bottomIndex是指向匹配按钮的箭头
    /// </summary>
    public partial class WritePadList : UserControl
    {
        /// <summary>
        /// 待匹配学生的userid和姓名
        /// </summary>
        public string userid;
        public string name;

        public WritePadList(string userid, string name)
        {
            InitializeComponent();
            this.userid = userid;
            this.name = name;
        }
    }
}
