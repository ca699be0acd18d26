/*
 * Holds one sampled pen point: its index, pen status, x and y position in millimetres, and
 * pressure, with no checks on any value.
 */
namespace RecordLibrary
{
    /// <summary>
    /// 手写笔记录采集点
    /// </summary>
    public class RecogPoint
    {
        public int bIndex //笔点计数
        {
            get;
            set;
        }
        public int bPenStatus	//笔状态
        {
            get;
            set;
        }
        public double bx//笔位置x，单位1mm
        {
            get;
            set;
        }
        public double by//笔位置y，单位1mm
        {
            get;
            set;
        }
        public int bPress	//笔压力
        {
            get;
            set;
        }
    }
}
