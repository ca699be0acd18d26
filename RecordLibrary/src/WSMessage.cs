/*
 * Declares message-type and language codes, and each code has an explicit number.
 */
using System.Net.Sockets;

namespace RecordLibrary
{
    public enum eMsgType
    {
        WS_OPEN = 0,
        WS_CLOSE = 1,
        WS_FAIL = 2,
        WS_MSG = 3,
        WS_INIT = 4,
        WS_RECOG = 5,
        WS_RESET = 6,
        WS_ERROR = 7,
    };

    public enum eLanguage
    { 
        en_US = 0,
        zh_CN = 1,
        math = 2,
    };
}
