namespace FendaRio.Common
{
    /// <summary>
    /// 图片类型针对的index值
    /// </summary>
    public class imageIndex
    {
        /// <summary>
        /// 绿色图片
        /// </summary>
        public const int GREEN_IMAGE = 1;
        /// <summary>
        /// 透明图片
        /// </summary>
        public const int TRANSPARENT_IMAGE = 0;
    }
}
