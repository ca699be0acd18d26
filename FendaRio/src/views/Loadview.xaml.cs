/*
 * Fills the primary screen, centres a 128-pixel square region for the border, and spins LoadImg
 * endlessly with a storyboard started in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FendaRio.views
{
    /// <summary>
    /// Loadview.xaml 的交互逻辑
    /// </summary>
    public partial class Loadview : UserControl
    {
        public Loadview()
        {
            InitializeComponent();

            this.main.Width = SystemParameters.PrimaryScreenWidth;
            this.main.Height = SystemParameters.PrimaryScreenHeight;


            // Equal margins of half the screen minus 64 on each side leave a 128x128 area in the
            // middle; on a 1920x1080 screen that is margins of 896 and 476.
            this.border.Margin = new System.Windows.Thickness(this.main.Width / 2 - 64, this.main.Height / 2 - 64,
                this.main.Width / 2 - 64, this.main.Height / 2 - 64);

            Storyboard storyboard = new Storyboard();
            DoubleAnimation db = new DoubleAnimation();
            RotateTransform t = new RotateTransform();

            // The animation targets RenderTransform.Angle, so the image needs this RotateTransform
            // before the storyboard begins.
            this.LoadImg.RenderTransform = t;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // With a speed ratio of 2, the two-second 0 to 360 sweep takes one second per turn.
            storyboard.SpeedRatio = 2;
            db.From = 0;
            db.To = 360;
            db.Duration = new Duration(new System.TimeSpan(0, 0, 2));
            Storyboard.SetTarget(db, this.LoadImg);
            Storyboard.SetTargetProperty(db, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(db);
            storyboard.Begin(this.LoadImg);
        }
    }
}
