namespace FendaRio.PaperPen
{
    /// <summary>
    /// 学生与手写板的匹配信息。两条记录的uid相同即视为同一学生
    /// </summary>
    public class mappingInfo
    {
        public string uid;
        public string userid;
        public string macStr;
        public string username;
        /// <summary>
        /// 姓名首字母（A-Z）
        /// </summary>
        public string index;
        public string avator;
        public int awarded;
        public int maxAward;
        public CONNECT_TYPE connectType;

        public override bool Equals(object obj)
        {
            mappingInfo other = obj as mappingInfo;
            return other != null && other.uid == uid;
        }

        public override int GetHashCode()
        {
            return uid == null ? 0 : uid.GetHashCode();
        }
    }
}
