using System;
using System.IO;
using System.Linq;
using FendaRio.Common;
using FendaRio.Controls.PaintBrush;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>
    /// The pen and eraser tools of the full-screen windows (DrawGroup, PenAttributeView, EraseView)
    /// through their non-WPF parts: the pen colour bytes and the cursor files they load. The
    /// views, the ink canvas and the cursors themselves are WPF and are checked by reading.
    /// </summary>
    public class PenToolTests
    {
        [Fact]
        public void Hex2RGBGivesTheBytesInStringOrderForFromArgb()
        {
            byte b1, b2, b3, b4;
            ToolImage.Hex2RGB("#FF2D8CF0", out b1, out b2, out b3, out b4);
            Assert.Equal(new byte[] { 0xFF, 0x2D, 0x8C, 0xF0 }, new[] { b1, b2, b3, b4 });
        }

        [Fact]
        public void EraserCursorFollowsCanvasAndEraseType()
        {
            Assert.EndsWith("\\Res\\Cursor\\面橡皮_灰.cur", PenBrushTool.GetEraseDirectory(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE));
            Assert.EndsWith("\\Res\\Cursor\\线橡皮_白.cur", PenBrushTool.GetEraseDirectory(PenCanvasType.WINDOWCOURSE, EraseType.LINEERASE));
        }

        /// <summary>
        /// new Cursor(path) throws FileNotFoundException for a missing file, and App turns that
        /// into the "install prerequisites" window and exits; every cursor the tools can ask for
        /// must ship beside the program.
        /// </summary>
        [Fact]
        public void EveryCursorThePenToolsLoadShipsBesideTheProgram()
        {
            var paths = PenInfoMana.PenColors.Select(PenBrushTool.GetCursorDirectory)
                .Concat(new[] { PenCanvasType.WINDOWCOURSE, PenCanvasType.MAXDETAILCOURSE }
                    .SelectMany(c => new[] { EraseType.SPACEERASE, EraseType.LINEERASE }
                        .Select(e => PenBrushTool.GetEraseDirectory(c, e))));
            foreach (string path in paths)
            {
                string name = path.Substring(path.LastIndexOf('\\') + 1);
                string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Res", "Cursor", name);
                Assert.True(File.Exists(shipped), "missing " + shipped);
            }
        }
    }
}
