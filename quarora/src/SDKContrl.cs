/*
 * Declares the managed shapes that cross into native code: a byte-packed parameter struct, integer
 * enums for key codes, print modes, battery levels and device commands, and delegate types whose
 * signatures native callbacks must match. Every delegate takes an IntPtr ctx first, the same kind
 * of value as the ctx field of Init_Param.
 */
using System.Runtime.InteropServices;

namespace quarora
{
    /// <summary>
    /// Pack=1 removes padding, so fields sit at offsets 0, 32, 36, 40, 41 and 42; reordering or
    /// retyping any field shifts every later offset the native side reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1, CharSet = CharSet.Ansi)]
    public struct Init_Param
    {
        /// <summary>
        /// The string is embedded as a fixed 32-char ANSI buffer; longer values are truncated, and
        /// one slot goes to the terminator, leaving 31 usable characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string strIp;
        public int port;
        public int listenCount;
        /// <summary>
        /// I1 marshals bool as one byte instead of the default four-byte BOOL, which keeps the
        /// packed offsets above.
        /// </summary>
        [MarshalAs(UnmanagedType.I1, SizeConst = 1)]
        public bool open;
        [MarshalAs(UnmanagedType.I1, SizeConst = 1)]
        public bool optimize;
        public System.IntPtr ctx;
    }

    /// <summary>
    /// Values are not contiguous (6 to 9, then 16 to 22), so indexing an array by key value or
    /// range-checking must allow for the gap.
    /// </summary>
    public enum keyPressEnum : int
    {
        K_A = 6, //A键
        K_B = 7, //B键
        K_C = 8, //C键
        K_D = 9, //D键
        K_E = 16, //换页键向上
        K_F = 17,//换页键向下
        K_SUCC = 18, //成功
        K_ERROR = 19, //失败
        K_CACLE = 20,//取消
        K_SURE = 21,//确定
        K_G = 22,//橡皮键下
       
    }

    public enum PrintType:int
    {
        Base = 0,
        Fault_tolerance = 1,
        Fault_tolerance2 = 2,
        TyMode = 3
    }

    /// <summary>
    /// Delegates taking the device MAC as IntPtr leave decoding to the handler, whereas string
    /// parameters are converted by the marshaller before the call.
    /// </summary>
    public delegate void onDeviceShowPageNew(System.IntPtr ctx, System.IntPtr strDeviceMac, int nNoteId, int nPageId, int nPageInfo); //设备当前页码
    public delegate void onAccept(System.IntPtr ctx, string strDeviceMac); //握手成功
    public delegate void onCanvasID(System.IntPtr ctx, string pmac, int type, int canvasID);

    //原始数据回调
    public delegate void onOriginData(System.IntPtr ctx, System.IntPtr strDeviceMac
    , ushort us, ushort ux, ushort uy, ushort up);

    //原始数据回调新加参数
    public delegate void onOriginDataNew(System.IntPtr ctx, System.IntPtr strDeviceMac
        , ushort us, ushort ux, ushort uy, ushort up, System.IntPtr buffer, int len); //原始数据回调
    /// <summary>
    /// The Ex variants insert currentPage before the sample fields, so the native signature must
    /// match that order exactly.
    /// </summary>
    public delegate void onOriginDataNewEx(System.IntPtr ctx, System.IntPtr strDeviceMac
        , int currentPage
        , ushort us, ushort ux, ushort uy, ushort up, System.IntPtr buffer, int len);

    //优化数据回调
    public delegate void onOptimizeData(System.IntPtr ctx, System.IntPtr pmac
        , ushort us, ushort ux, ushort uy, float width, float speed); //轨迹回调
    public delegate void onOptimizeDataEx(System.IntPtr ctx, System.IntPtr pmac
        , int currentPage
        , ushort us, ushort ux, ushort uy, float width, float speed);

    public delegate void onDeviceDisconnect(System.IntPtr ctx, System.IntPtr strDeviceMac);
    public delegate void onDeviceMac(System.IntPtr ctx, string strDeviceMac);
    public delegate void onDeviceKeyPress(System.IntPtr ctx, System.IntPtr strDeviceMac, int keyValue); //按键操作
    public delegate void onDeviceShowPage(System.IntPtr ctx, System.IntPtr strDeviceMac, int nNoteId, int nPageId); //设备当前页码
    public delegate void onDeviceAnswerResult(System.IntPtr ctx, System.IntPtr strDeviceMac,
        int resID, System.IntPtr result, int nResultSize); //回答结果回调

    public delegate void onHardInfo(System.IntPtr ctx, string pMac, int xRange, int yRange, int LPI, int pageNum);

    public delegate void onError(System.IntPtr ctx, string pmac, int cmd, string msg);

	public delegate void onDeviceInfo(System.IntPtr ctx, string pMac, string version, string deviceMac, int hardNum);

	public delegate void onDeviceType(System.IntPtr ctx, string pMac, int type);
	public delegate void onDeviceIp(System.IntPtr ctx, string pMac, string ip, string sendip); //设备ip

	public delegate void onDeleteNotes(System.IntPtr ctx, string pMac, int result);

	public delegate void onCurrentWritingNum(System.IntPtr ctx, string pMac, int nNum);

	public delegate void onKeyAnswer(System.IntPtr ctx, string pMac, int key);

    /// <summary>
    /// The battery value arrives as a plain int, so a value outside the declared members still
    /// reaches the handler as an undefined enum value.
    /// </summary>
    public delegate void onDeviceBattery(System.IntPtr ctx, string pMac, eBatteryStatus battery);

    public delegate void onOidPageInfo(System.IntPtr ctx, string pMac, float fX, float fY,int nAngle);
    public delegate void onErrorPacket(System.IntPtr ctx);

    public delegate void onDeviceName(System.IntPtr ctx, string strDeviceMac, string strDeviceName);

    public delegate void onDeviceNameResult(System.IntPtr ctx, string strDeviceMac, int res, string strDeviceName);


    public delegate void onDeviceIpOld(System.IntPtr  ctx, string  pMac, string  ip);

    /// <summary>
    /// Percentages share this enum with the status codes 254 and 255, so a numeric comparison
    /// treats charging as higher than full.
    /// </summary>
    public enum eBatteryStatus
    {
        BATTERY_LOW_POWER = 0,
        BATTERY_FIVE = 5,
        BATTERY_TWENTY = 20,
        BATTERY_FORTY = 40,
        BATTERY_SIXTY = 60,
        BATTERY_EIGHTY = 80,
        BATTERY_ONEHUNDREDTY = 100,
        BATTERY_CHARGING = 254,
        BATTERY_COMPLETE = 255,
    };

    public enum DeviceCmd
	{
		CMD_DEVICE_INFO = 0X0000,
		CMD_DEVICE_HARD_INFO = 0X0001,
	}
}
