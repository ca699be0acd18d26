/*
 * Buffer size and brush scale ratio for the mid-sized paper-pen canvas.
 */
namespace FendaRio.PaperPen
{
    public enum CREATEOBJ_PARAM
    {
	BUFF = 10000,
	RATIO = 300,     //中画板画笔缩放比例
    };
}
