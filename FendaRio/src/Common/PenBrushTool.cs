/*
 * Builds full paths to cursor files in the Res\Cursor folder under the process's current working
 * directory, not under the executable's folder. The caller either gives the file name directly or
 * derives it from a canvas type and an eraser type.
 */
using System.IO;
using System.Text;
using System.Windows.Controls;
using FendaRio.Controls;

namespace FendaRio.Common
{
    /// <summary>
    /// 画笔工具相关的帮助类（读取moren，串夹文件名等）
    /// </summary>
    public class PenBrushTool
    {
        /// <summary>
        /// 基于颜色，获得光标的地址
        /// </summary>
        /// <param name="scolor"></param>
        /// <returns></returns>
        public static string GetCursorDirectory(string scolor)
        {
            StringBuilder strTmpDir = new StringBuilder();
            // Following the steps, a current directory of C:\App and scolor "red" give
            // C:\App\Res\Cursor\red.cur. Changing the working directory changes every path.
            strTmpDir.Append(Directory.GetCurrentDirectory());
            strTmpDir.Append("\\Res\\Cursor\\");
            strTmpDir.Append(scolor);
            strTmpDir.Append(".cur");
            return strTmpDir.ToString();
        }

        /// <summary>
        /// 橡皮形式是线还是面
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public static string GetEraseDirectory(PenCanvasType canvasType, EraseType eType)
        {
            // The window canvas takes the white eraser cursors and the detail canvas the grey
            // ones. Any other pairing leaves the name empty, so the path ends in
            // "\Res\Cursor\.cur".
            string scolor = "";
            if (canvasType == PenCanvasType.WINDOWCOURSE)
            {
                if (eType == EraseType.SPACEERASE)
                {
                    scolor = "面橡皮_白";
                }
                else if (eType == EraseType.LINEERASE)
                {
                    scolor = "线橡皮_白";
                }
            }
            else if (canvasType == PenCanvasType.MAXDETAILCOURSE)
            {
                if (eType == EraseType.SPACEERASE)
                {
                    scolor = "面橡皮_灰";
                }
                else if (eType == EraseType.LINEERASE)
                {
                    scolor = "线橡皮_灰";
                }
            }
            StringBuilder strTmpDir = new StringBuilder();
            strTmpDir.Append(Directory.GetCurrentDirectory());
            strTmpDir.Append("\\Res\\Cursor\\");
            strTmpDir.Append(scolor);
            strTmpDir.Append(".cur");
            return strTmpDir.ToString();
        }
    }
}
