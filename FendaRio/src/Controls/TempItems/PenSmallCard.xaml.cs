/*
 * Hosts a small pen card user control whose layout and behaviour come entirely from its XAML; the
 * code-behind only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using FendaRio.Common;
using System.Windows.Ink;
using FendaRio.ViewModel;
using FendaRio.Model;

namespace FendaRio.Controls.TempItems {
    /// <summary>
    /// PenSmallCard.xaml 的交互逻辑
    /// </summary>
    public partial class PenSmallCard : UserControl {
        public PenSmallCard() {
            InitializeComponent();
        }

    }
}
