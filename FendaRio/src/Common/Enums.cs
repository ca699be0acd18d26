using System;

namespace FendaRio.Common
{
    public struct SliderValue
    {
        /// <summary>
        /// Valid range is 100 to 400; the default of 150 lies inside it.
        /// </summary>
        public const double SLIDER_MIN = 100;       //滑动条最小值
        public const double SLIDER_DEFAULT = 150;        //默认值
        public const double SLIDER_MAX = 400;       //滑动条最大值
    }

    /// <summary>
    /// 擦除类型  空间、行
    /// </summary>
    public enum EraseType
    {
	/// <summary>
	/// 空间擦，
	/// </summary>
	SPACEERASE = 0,
	/// <summary>
	/// Implicitly 1.
	/// </summary>
	LINEERASE,
    };

    /// <summary>
    /// 课件类型  详情 、ppt 、word、网页 等
    /// </summary>
    public enum DetailShadeMaskType
    {
	/// <summary>
	/// 个人详情 带有遮罩
	/// </summary>
	PENSONDAL_DETAIL = 0,
	PPT = 1,
	WORD = 2,
	WEBPAGE = 3,
	IMAGE = 4,
	STUHANDWRITE = 5,
	MAINPAGE = 6
    };
    /// <summary>
    /// 操作栏选择类型
    /// </summary>
    public enum StyleType
    {
	/// <summary>
	/// One bit per button, so values combine with bitwise or.
	/// </summary>
	DRAG = 0x00000001,
	LEFT = 0x00000002,
	RETURN = 0x00000004,
	RIGHT = 0x00000008,
	ROTATE = 0x00000010,
	MAX = 0x00000020,
	CLOSE = 0x00000040,
	SEND = 0x00000080,
	EXPAND = 0x00000100,
	REDUCE = 0x00000200,
	SELECT = 0x00000400,
	PEN = 0x00000800,
	ERASER = 0x00001000,
	SEPERATOR = 0x00002000,
	/// <summary>
	/// 最大化时浮标面板的样式，普通面板的工具栏不能带这一位
	/// </summary>
	OPENORCLOSEFLOAT1 = 0x00004000,
	/// <summary>
	/// Not a separate bit: 0x2001 is SEPERATOR | DRAG, so a test against END also matches either of
	/// those.
	/// </summary>
	END = 0x00002001,
	/// <summary>
	/// Covers all fourteen bits from DRAG to SEPERATOR.
	/// </summary>
	ALL = 0x00003FFF,
	ROTATE_CLOSE = ROTATE | CLOSE,
	EXPAND_ROTATE_CLOSE = ROTATE | CLOSE | EXPAND,
	MAX_CLOSE = MAX | CLOSE,
	LEFT_RETURN_RIGHT_MAX_CLOSE = LEFT | RETURN | RIGHT | MAX | CLOSE,
	/// <summary>
	/// Equals 0x3C00.
	/// </summary>
	DRAW_GROUP = SELECT | PEN | ERASER | SEPERATOR
    }
    /// <summary>
    /// "老师端daubBar工具栏"用于保存bar工具栏开关情况
    /// </summary>
    public enum ToolBarType
    {
	/// <summary>
	/// Indices 0 to 11.
	/// </summary>
	NAMELIST = 0,
	RANDOMANSWER = 1,
	FLAG = 2,
	RANDOMSEL = 3,
	QUIZ = 4,
	TIMER = 5,
	PEN = 6,
	ERASE = 7,
	NETCHECK = 8,
	LOCK = 9,
	MINI = 10,
	ENDCLASS = 11
    };

    /// <summary>
    /// 异常回调
    /// </summary>
    /// <param name="ex"></param>
    public delegate void NormalExceptionCallback(Exception ex);
    public delegate void OSSExceptionCallback(Aliyun.OSS.Common.OssException ex);
    /// <summary>
    /// "习题状态"与"客户端一致"
    /// </summary>
    public enum STATUS
    {

	/// <summary>
	/// Implicit values 0 to 5.
	/// </summary>
	OPEN,
	PRECOLLECT,
	COLLECTING,
	CLOSE,
	ENDING,
	END,	
    };
    /// <summary>
    /// 老师端操作标记 判断总结期间是否对答案
    /// </summary>
    public enum TeacherControl
    {
	ON,
	OFF
    }
    /// <summary>
    /// 学生作答本类型
    /// </summary>
    public enum PAGE_TYPE
    {
	CardPage,
	ColumnPage
    };
    /// <summary>
    /// 作答状态
    /// </summary>
    public enum SubjectStatus
    { 
	INIT,
	PUSH,
	PULL,
	READING,
	READOVER,
	/// <summary>
	/// Kept apart from the sequential values 0 to 4.
	/// </summary>
	REPUSH = 99
    };

    public enum RankFlagNum
    {
	/// <summary>
	/// Descending values with gaps; ERank is 0 and is the default.
	/// </summary>
	ARank = 6,
	BRank = 4,
	CRank = 2,
	DRank = 1,
	ERank = 0,
	
    };
    enum StoreType
    {
	/// <summary>
	/// 登录状态
	/// </summary>
	LOGIN_TYPE = 1,
	/// <summary>
	/// 映射状态
	/// </summary>
	MAPPING_TYPE = 2,
	COURSESTATE_TYPE = 3,
	/// <summary>
	/// 第一次指导
	/// </summary>
	FIRSTGUIDE_TYPE = 4,

	/// <summary>
	/// Declared last but numbered 0, so it is the value of an unset StoreType.
	/// </summary>
	DEFAULT_TYPE = 0

    }
    public enum SENDPOINT_PARAM
    {
	BUFF = 10000,        //缓冲区大小
	/// <summary>
	/// 300 here against 41 for PAPERPEN_PARAM, so the two scales are not interchangeable.
	/// </summary>
	RATIO = 300,            //点缩放比例
    };

    public enum PAPERPEN_PARAM
    {
	BUFF = 10000,
	RATIO = 41,      //小画板画笔缩放比例
    };

    /// <summary>
    /// 画板类型 1主要用于内存管理 2主要用于标识操作
    /// </summary>
    public enum PenCanvasType
    {
        /// <summary>
        /// 窗口中的课件 1
        /// </summary>
        WINDOWCOURSE = 0,
        /// <summary>
        /// 最大化课件 2
        /// </summary>
        MAXDETAILCOURSE = 1,
    }
    /// <summary>
    /// 纸笔SDK识别类型
    /// </summary>
    public enum RobotRecgniseType
    {
	/// <summary>
	/// AUTO is 0; the others follow as 1 to 3.
	/// </summary>
	AUTO = 0,
	EN_US,
	ZH_CN,
	MATH
    }
}
