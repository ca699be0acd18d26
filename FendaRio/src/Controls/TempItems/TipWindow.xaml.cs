/*
 * A tip window that raises evClickThis when its grid is clicked; PenAnswerControl uses it to
 * reopen the pushed practice.
 */
using System.Windows;
using System.Windows.Input;

namespace FendaRio.Controls.TempItems
{
    // 包含计时的提示信息

    public partial class TipWindow
    {

        public delegate void EventClickThis();
        /// <summary>
        /// Holds the combined subscribers; the add and remove accessors join or drop delegates on
        /// this field.
        /// </summary>
        TipWindow.EventClickThis clickThisHandlers = null;

        public event TipWindow.EventClickThis evClickThis
        {
            add
            {
                clickThisHandlers = (TipWindow.EventClickThis)System.Delegate.Combine(clickThisHandlers, value);
            }
            remove
            {
                clickThisHandlers = (TipWindow.EventClickThis)System.Delegate.Remove(clickThisHandlers, value);
            }
        }

        public TipWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // No subscribers means the click is ignored; otherwise each handler runs in
            // subscription order.
            if (clickThisHandlers != null)
            {
                clickThisHandlers();
            }
        }
    }
}
