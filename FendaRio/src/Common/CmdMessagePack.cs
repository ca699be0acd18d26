/*
 * Defines the payload sent through the MvvmLight messenger: the sender type, the receiver type, an
 * optional id string and an optional message object. It also holds the message-box kind enum and a
 * constant token for stopping media playback.
 */
using System;

namespace FendaRio.Common
{
    /// <summary>
    /// Messenger消息包：发送方、接收方、id和内容
    /// </summary>
    public class CmdMessagePack
    {
        public CmdMessagePack(Type fromClass, Type toClass, string id = null, object msg = null)
        {
            FromClass = fromClass;
            ToClass = toClass;
            this.id = id;
            this.msg = msg;
        }

        public Type FromClass { get; set; }
        public Type ToClass { get; set; }
        public string id { get; set; }
        public object msg { get; set; }
    }

    /// <summary>
    /// 消息框类型
    /// </summary>
    public enum MESSAGE_TYPE
    {
        INFORMATION = 0,
        WARNING = 1,
        ERROR = 2
    }

    public static class MesageToken
    {
        public const string MEDIA_STOP_PLAYING = "MEDIA_STOP_PLAYING";
    }
}
