/*
 * Popup panel for erasing. Its hosting window comes through ToolPopup, and the highlighted option
 * is taken from the canvas's current editing mode. Choosing area or line erasing stores the choice
 * in EraseInfoMana, sets the canvas mode and loads the matching cursor into CursorInfo. Clearing
 * removes all strokes, resets erasing to area mode, switches the canvas back to ink with a pen
 * cursor, sends SELECTPENVIEW so the control bar selects the pen, and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.views;

namespace FendaRio.Controls.PaintBrush
{
    /// <summary>
    /// 橡皮面板：面橡皮、线橡皮、清空，显示在橡皮按钮上方，点空白处关闭
    /// </summary>
    public partial class EraseView : UserControl
    {
        /// <summary>
        /// This window hosts the panel. Callers set its Owner after construction, as DrawGroup
        /// does.
        /// </summary>
        public NameListBackground parent = new NameListBackground();

        private PenCanvasType m_type;
        private InkCanvas m_inkCanvas;
        private IWindowWithBar m_window;
        private ToolPopup popup;

        public EraseView(PenCanvasType type, InkCanvas inkCanvas, PositionInfo info, IWindowWithBar window)
        {
            InitializeComponent();
            m_type = type;
            m_inkCanvas = inkCanvas;
            m_window = window;
            // The highlight is set before the popup is built, so the panel first appears with the
            // right option marked.
            ShowSelected();

            popup = new ToolPopup(parent, this, info);
        }

        private void ShowSelected()
        {
            // The highlight comes from the canvas mode, not from the stored eraser type. Any mode
            // other than EraseByStroke, including Ink, highlights the area eraser.
            bool line = m_inkCanvas.EditingMode == InkCanvasEditingMode.EraseByStroke;
            spaceErase.Foreground = line ? Tool.GetColorByHex("#FFFFFF") : Tool.GetColorByHex("#00C18A");
            lineErase.Foreground = line ? Tool.GetColorByHex("#00C18A") : Tool.GetColorByHex("#FFFFFF");
        }

        private void SetErase(EraseType eType)
        {
            EraseInfoMana.SetSelErase(m_type, eType);
            // LINEERASE removes whole strokes. Every other type erases point by point.
            m_inkCanvas.EditingMode = eType == EraseType.LINEERASE ? InkCanvasEditingMode.EraseByStroke : InkCanvasEditingMode.EraseByPoint;
            m_inkCanvas.UseCustomCursor = true;
            // A missing cursor file is only logged. The eraser type and editing mode have already
            // changed, and the previous cursor entry stays in CursorInfo.
            try
            {
                CursorInfo.SetCursor(m_type, new Cursor(PenBrushTool.GetEraseDirectory(m_type, eType)));
            }
            catch (Exception ex)
            {
                logHelper.Info(GetType(), "找不到橡皮光标：" + eType, ex);
            }
            ShowSelected();
        }

        private void SpaceErase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetErase(EraseType.SPACEERASE);
            // Marking the event handled keeps this click from bubbling further up the element
            // tree.
            e.Handled = true;
        }

        private void LineErase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetErase(EraseType.LINEERASE);
            e.Handled = true;
        }

        /// <summary>
        /// 清空笔迹后回到画笔：画板改回书写，工具条经 SELECTPENVIEW 选中画笔
        /// </summary>
        private void ClearAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_inkCanvas.Strokes.Clear();
            EraseInfoMana.SetSelErase(m_type, EraseType.SPACEERASE);
            m_inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            PenViewModel pvm = PenInfoMana.GetPenViewModel(m_type);
            // Without a pen view model, the canvas colour's ToString gives an "#AARRGGBB" string,
            // which is used to pick the cursor.
            string color = pvm != null ? pvm.PenColor : m_inkCanvas.DefaultDrawingAttributes.Color.ToString();
            try
            {
                CursorInfo.SetCursor(m_type, new Cursor(PenBrushTool.GetCursorDirectory(color)));
            }
            catch (Exception ex)
            {
                logHelper.Info(GetType(), "找不到该颜色的光标：" + color, ex);
            }
            // The id carries the canvas type's name and the message content carries the window, so
            // the receiving control bar gets both.
            CmdMessagePack pack = new CmdMessagePack(GetType(), typeof(ControlBar), m_type.ToString(), m_window);
            Messenger.Default.Send<CmdMessagePack>(pack, "SELECTPENVIEW");
            popup.imageDown = null;
            popup.Close();
            e.Handled = true;
        }
    }
}
