/*
 * Builds a pop-up panel of colour swatches and thickness dots for one canvas type and applies each
 * pick straight to the InkCanvas's DefaultDrawingAttributes. The chosen values are kept in the
 * per-type PenViewModel held by PenInfoMana. On first use the constructor seeds that model from
 * the canvas. It then builds both rows, marks the current choice and hands itself to a ToolPopup,
 * which places and shows it. Every click updates the model and the canvas, then ShowSelected
 * repaints the highlights from the model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FendaRio.Common;

namespace FendaRio.Controls.PaintBrush
{
    /// <summary>
    /// 画笔属性面板：选颜色和粗细，显示在画笔按钮上方，点空白处关闭
    /// </summary>
    public partial class PenAttributeView : UserControl
    {
        /// <summary>
        /// Created by this initializer before the constructor body runs, so it already exists when
        /// ToolPopup receives it as the host window.
        /// </summary>
        public NameListBackground parent = new NameListBackground();

        private PenCanvasType m_type;
        private InkCanvas m_inkCanvas;
        private ToolPopup popup;

        public PenAttributeView(PenCanvasType type, InkCanvas inkCanvas, PositionInfo info)
        {
            InitializeComponent();
            m_type = type;
            m_inkCanvas = inkCanvas;
            // 第一次打开时取画板当前的颜色和粗细
            if (PenInfoMana.GetPenViewModel(type) == null)
            {
                PenViewModel vm = new PenViewModel();
                // Color.ToString gives the #AARRGGBB text that ShowSelected compares against the
                // palette, so a canvas colour outside PenColors leaves no swatch highlighted.
                vm.PenColor = inkCanvas.DefaultDrawingAttributes.Color.ToString();
                vm.PenThick = inkCanvas.DefaultDrawingAttributes.Width;
                PenInfoMana.SetPenViewModel(type, vm);
            }

            foreach (string color in PenInfoMana.PenColors)
            {
                Ellipse item = new Ellipse();
                item.Width = item.Height = 28;
                item.Margin = new Thickness(8, 0, 8, 0);
                item.Fill = Tool.GetColorByHex(color);
                item.StrokeThickness = 3;
                item.Tag = color;
                item.MouseLeftButtonDown += Color_MouseLeftButtonDown;
                colorPanel.Children.Add(item);
            }
            foreach (double thick in PenInfoMana.PenThicks)
            {
                Grid item = new Grid();
                item.Width = item.Height = 36;
                item.Margin = new Thickness(8, 0, 8, 0);
                item.Background = Brushes.Transparent;
                item.Tag = thick;
                Ellipse dot = new Ellipse();
                // The dot diameter is twice the thickness: 2, 4 and 8 give dots of 4, 8 and 16
                // inside the 36-unit hit area.
                dot.Width = dot.Height = thick * 2;
                dot.Fill = Brushes.White;
                item.Children.Add(dot);
                item.MouseLeftButtonDown += Thick_MouseLeftButtonDown;
                thickPanel.Children.Add(item);
            }
            ShowSelected();

            popup = new ToolPopup(parent, this, info);
        }

        private void ShowSelected()
        {
            PenViewModel vm = PenInfoMana.GetPenViewModel(m_type);
            // Selection is found by exact equality with the model, as a string comparison for
            // colours and a double comparison for thicknesses, so a value matching no entry
            // highlights nothing.
            foreach (Ellipse item in colorPanel.Children)
                item.Stroke = (string)item.Tag == vm.PenColor ? Tool.GetColorByHex("#00C18A") : null;
            foreach (Grid item in thickPanel.Children)
                ((Ellipse)item.Children[0]).Fill = (double)item.Tag == vm.PenThick ? Tool.GetColorByHex("#00C18A") : Brushes.White;
        }

        private void Color_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string color = (string)((FrameworkElement)sender).Tag;
            PenInfoMana.GetPenViewModel(m_type).PenColor = color;
            byte alp, red, green, blue;
            ToolImage.Hex2RGB(color, out alp, out red, out green, out blue);
            m_inkCanvas.DefaultDrawingAttributes.Color = Color.FromArgb(alp, red, green, blue);
            // The cursor is built from the file path for this colour. If that throws, the failure
            // is only logged and the new colour still stays on the canvas.
            try
            {
                CursorInfo.SetCursor(m_type, new Cursor(PenBrushTool.GetCursorDirectory(color)));
            }
            catch (Exception ex)
            {
                logHelper.Info(GetType(), "找不到该颜色的光标：" + color, ex);
            }
            ShowSelected();
            // Marking the press handled keeps elements that contain the panel from also reacting
            // to it.
            e.Handled = true;
        }

        private void Thick_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double thick = (double)((FrameworkElement)sender).Tag;
            PenInfoMana.GetPenViewModel(m_type).PenThick = thick;
            // Width and Height are set together so the stylus tip has equal sides at the chosen
            // size.
            m_inkCanvas.DefaultDrawingAttributes.Width = thick;
            m_inkCanvas.DefaultDrawingAttributes.Height = thick;
            ShowSelected();
            e.Handled = true;
        }
    }
}
