/*
 * Shows a spinning loading image while homework is being collected. The spin is built and started
 * in the constructor and repeats forever. Through InterfaceAction, callers can also make the
 * control shake.
 */
using FendaRio.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FendaRio.views.EndClass {
    /// <summary>
    /// UserControlCollecting.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlCollecting : UserControl, InterfaceAction {
        public UserControlCollecting() {
            InitializeComponent();
            // The animation must start after InitializeComponent, because LoadImg only exists once
            // the XAML has loaded.
            animations();
        }
        //动画--正在交作业
        public void animations() {
            Storyboard transformStoryboard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            RotateTransform rotateTransform = new RotateTransform();
            // A new RotateTransform is attached first so that the "RenderTransform.Angle" path set
            // below resolves to this transform.
            LoadImg.RenderTransform = rotateTransform;
            transformStoryboard.RepeatBehavior = RepeatBehavior.Forever;
            // With SpeedRatio 2, the 2-second sweep from 0 to 360 degrees runs in one second,
            // giving one full turn per second.
            transformStoryboard.SpeedRatio = 2;
            doubleAnimation.From = 0;
            doubleAnimation.To = 360;
            doubleAnimation.Duration = new Duration(new System.TimeSpan(0, 0, 2));
            Storyboard.SetTarget(doubleAnimation, LoadImg);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("RenderTransform.Angle"));
            transformStoryboard.Children.Add(doubleAnimation);
            transformStoryboard.Begin(LoadImg);
        }

        //抖动
        public void Action() {
            // The shake is centred on half of the control's set Width and Height.
            Tool.WindowShiver(this, this.Width / 2, this.Height / 2);
        }
    }
}
