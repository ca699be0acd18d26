namespace FendaRio.PaperPen
{
    /// <summary>
    /// 手写板的一个笔点
    /// </summary>
    public class RobotPoint
    {
        /// <summary>
        /// 笔点计数
        /// </summary>
        public int bIndex { get; set; }
        /// <summary>
        /// 笔状态：0x11落笔书写，0x10、0x00抬笔
        /// </summary>
        public int bPenStatus { get; set; }
        public int bx { get; set; }
        public int by { get; set; }
        /// <summary>
        /// 笔压力
        /// </summary>
        public int bPress { get; set; }
    }
}
