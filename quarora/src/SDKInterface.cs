using System.Runtime.InteropServices;

namespace quarora
{
    /// <summary>
    /// Functions exported by the pen pads' native SDK (the declarations in SDKContrl.cs are its
    /// struct, enums and callbacks). Init starts listening for pads; the callbacks registered here
    /// are called on the SDK's own thread, with Init_Param.ctx as their ctx argument. The delegates
    /// passed in must be kept alive by the caller for as long as the SDK may call them.
    /// </summary>
    public static class SDKInterface
    {
        public const string DllName = "PenPadSDK";

        //开始监听手写板连接，返回0成功
        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern int Init(ref Init_Param param);

        [DllImport(DllName)]
        public static extern void SetCallBack_onAccept(onAccept callback);

        [DllImport(DllName)]
        public static extern void SetCallBack_onDeviceDisconnect(onDeviceDisconnect callback);

        [DllImport(DllName)]
        public static extern void SetCallBack_onOriginData(onOriginData callback);

        [DllImport(DllName)]
        public static extern void SetCallBack_onDeviceKeyPress(onDeviceKeyPress callback);

        /// <summary>
        /// A pad's answer while answering a choice (StartAnswer type 0 or 1): result points to
        /// nResultSize bytes, the letters of the options chosen ("A".."D").
        /// </summary>
        [DllImport(DllName)]
        public static extern void SetCallBack_onDeviceAnswerResult(onDeviceAnswerResult callback);

        //设置手写板上显示的名称
        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern int SetDeviceName(string strDeviceMac, string strDeviceName);

        /// <summary>
        /// Puts every pad into answering mode. type: 0 single choice, 1 multiple choice,
        /// 2 handwriting (the values of FendaRio's PRACTICE_TYPE).
        /// </summary>
        [DllImport(DllName)]
        public static extern int StartAnswer(int type);

        //收取：手写板停止作答
        [DllImport(DllName)]
        public static extern int StopAnswer();

        //结束本题
        [DllImport(DllName)]
        public static extern int EndAnswer();
    }
}
