using System.Collections.Generic;

namespace FendaRio.Common
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public class ResType
    {
        /// <summary>
        /// 习题类资源
        /// </summary>
        public static readonly List<string> ListExamsType = new List<string> { "sys", "choicevote", "choice", "multichoice", "fillblank", "spell", "scantron", "ans" };
    }
}
