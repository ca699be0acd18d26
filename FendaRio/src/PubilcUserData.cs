/*
 * Holds the signed-in teacher's shared data: device token, user info, common request parameters
 * and current answer room. TeacherStatus starts as a default object whose data.rid is "0", so it
 * can be read before any server reply without null checks.
 */
using FendaRio.Protocol;

namespace FendaRio
{
    /// <summary>
    /// 当前登录老师的公共数据
    /// </summary>
    public class PubilcUserData
    {
        /// <summary>
        /// 设备标识（网卡地址）
        /// </summary>
        public string deviceToken { get; set; }

        /// <summary>
        /// Set by LoginView once user info has been fetched, before the main window opens.
        /// </summary>
        public RetUserInfo userInfo { get; set; }

        /// <summary>
        /// 请求的公共参数，含token和uid
        /// </summary>
        public string strUrlNormalParam { get; set; }

        /// <summary>
        /// 老师当前的作答房间，rid为"0"表示没有进行中的习题
        /// </summary>
        public RetTeacherStatus TeacherStatus { get; set; } = new RetTeacherStatus();
    }

    public class RetTeacherStatus
    {
        public Data data { get; set; } = new Data();

        public class Data
        {
            public string rid { get; set; } = "0";
        }
    }
}
