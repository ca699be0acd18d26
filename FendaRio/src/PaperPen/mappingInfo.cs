/*
 * Defines one student-to-pad pairing record. Paired copies the fields of a server student record
 * and marks the link online. Equals and GetHashCode look only at uid, so hash sets and dictionary
 * keys keep one entry per student, whatever pad or connection state that entry holds.
 */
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

        /// <summary>
        /// 学生与在线的手写板刚匹配上（首次匹配）
        /// </summary>
        public static mappingInfo Paired(Protocol.studentInfo stuInfo, string macStr)
        {
            mappingInfo mapInfo = new mappingInfo();
            mapInfo.uid = stuInfo.uid.ToString();
            mapInfo.userid = stuInfo.userid;
            mapInfo.macStr = macStr;
            mapInfo.username = stuInfo.username;
            mapInfo.index = stuInfo.index;
            mapInfo.avator = stuInfo.avator;
            mapInfo.awarded = stuInfo.awarded;
            mapInfo.maxAward = stuInfo.maxAward;
            mapInfo.connectType = CONNECT_TYPE.ONLINE;
            return mapInfo;
        }

        /// <summary>
        /// Two records whose uid is null also count as equal, since null == null is true, and
        /// GetHashCode gives both of them 0, which keeps the pair consistent.
        /// </summary>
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
