/*
 * Holds the integer result codes that the protocol classes report and maps one of them to display
 * text. Negative values are local failures. The request classes pass INNER_ERROR as the status and
 * a specific code such as ERROR_CANNOT_DECODE_JSON as the intend value. The positive groups are
 * split by range: 10000s for login and account, 70000s for activation fields and 90000s for
 * homework timing and state.
 */
namespace FendaRio.Protocol
{
    class ErrorCode
    {
        public const int SUCCEED = 0;//成功
        public const int INNER_ERROR = -1;//内部程序错误
        public const int ERROR_CANNOT_CONNECT_NETWORK = -2;//无法连接网络
        public const int ERROR_NO_DATA = -3;//没有数据
        public const int ERROR_CANNOT_DECODE_JSON = -4;//无法解析JSON
        public const int ERROR_ILLEGAL_INPUT = -5;//非法输入，可预见的错误

        // 程序异常错误
        public const int ERROR_UITHREAD_EXCEPTION = -10005;    // UI线程异常
        public const int ERROR_WORKTHREAD_EXCEPTION = -10006;   // 工作线程异常
        public const int ERROR_THREAD_EXCEPTION = -10007;   // 其它线程异常
        public const int ERROR_FATAL_EXCEPTION = -10008;   // 未知异常

        // 资源错误
        public const int ERROR_NO_RESOURCE = 100;   // 没有可用资源

        // 系统错误
        public const int SYSTEM_ERROR = 1000;   // 系统错误

        // UC
        public const int UNLOGIN = 10000;   //未登录
        /// <summary>
        /// SEND_CODE_FAIL_WAIT only carries the retry-after-60-seconds meaning; no waiting is
        /// enforced anywhere in this class.
        /// </summary>
        public const int LOGOUT_FAIL = 10001;   //退出登录失败，请稍后重试
        public const int CHECK_CODE_FAIL = 10002;   //验证码错误
        public const int LOGIN_PASSWORD_FROMAL_ERROR = 10003; //密码格式不正确
        public const int SET_PASSWORD_ERROR = 10004; //密码验证不正确
        public const int PHONE_NON_EXIST = 10005;   //手机号不存在
        public const int SEND_CODE_FAIL = 10006;    //发送验证码失败
        public const int SEND_CODE_FAIL_WAIT = 10007; //请60秒后再试
        public const int USER_HAS_BEEN_REGISTERED = 10008; //用户已被注册
        public const int LOGIN_FAIL = 10009;    //用户登录失败
        public const int LOGIN_SAME_NAME = 10010;   //用户名已存在

        // CURL
        public const int CURL_FAIL = 20000; //发送失败

        // 一般参数
        public const int PARAM = 30000;   // 错误的参数
        public const int PARAM_ERROR_HW_CONTENT = 30001; //未输入内容和图片
        public const int PARAM_ERROR_HW_TARGET = 30002; //未设置班级班级

        // 一般数据
        public const int DATA_ERROR = 40000;    // 不正确的数据

        // 上传错误
        public const int USER_UPLOAD_LOGO_FAIL = 60000; // 头像上传失败

        // 激活错误
        public const int ACTIVE_GENDER_PARAM = 70001; //性别错误
        public const int ACTIVE_GRADE_PARAM = 70002; //年级错误
        public const int ACTIVE_NAME_PARAM = 70003; //姓名错误
        public const int ACTIVE_CLASS_PARAM = 70004; //班级错误
        public const int ACTIVE_BIRTH_PARAM = 70005; //生日错误
        public const int ACTIVE_JOB_TITLE_PARAM = 70006; //职务错误
        public const int ACTIVE_COMPANY_PARAM = 70007; //公司错误
        public const int ACTIVE_INVOICE_PARAM = 70008; //抬头错误
        public const int ACTIVE_PHONE_PARAM = 70009; //手机号码错误
        public const int ACTIVE_EMAIL_PARAM = 70010; //邮箱错误


        // 作业模块错误码
        public const int HW_HISTORY = 80000;    //历史记录不存在

        // 时效性错误
        public const int HW_TIME_ERROR = 90000;    //时间不合法
        // 计时出题时效性错误
        public const int HW_TIMER_TIME_ERROR = 90000;    //时间不合法
        /// <summary>
        /// HW_TIMER_TIME_ERROR above has the same value 90000 as HW_TIME_ERROR, so a check on 90000
        /// matches both names and a switch cannot list them as separate cases.
        /// </summary>
        public const int HW_TIMER_OVER_MIN = 90001;    //设置时间不合法

        public const int HW_MODIFY_ERROR_WAIT_CHECK = 90002; //修改失败（处于等待批改的阶段）
        public const int HW_MODIFY_ERROR_DOING = 90003; //修改失败（处于正在答题的阶段）
        public const int HW_CANCEL_STATUS_ERROR = 90004; //撤回失败
        public const int HW_PUBLISH_FAIL = 90005; //批改失败

        // 学案错误码
        public const int TRAIN_PUBLISH_FAIL = 100001; // 发布失败
        /// <summary>
        /// EXIST_EXAM is 20010, the same value as CLASSBAG_IS_PUSH below, so which meaning applies
        /// depends on the request that returned it.
        /// </summary>
        public const int EXIST_EXAM = 20010;//是否存在练习

        //抽学生
        public const int ERROR_NOSTUDENTS_INCLASS = 100002; // 班级不存在
        public const int ERROR_PULL_FAIL = 100004; //抽取失败

        // 上课模式的码
        public const int WISE_CLASS_ON_PC = 110020;
        public const int WISE_CLASS_ON_ANDROID = 110021;
        public const int WISE_CLASS_ON_IOS = 110022;
        public const int WISE_BEGIN_FAIL = 110001; //开启失败
        // 参与班级错误
        public const int CLASSBAG_NOT_EXIST = 20004; //班级不存在
        public const int CLASSBAG_NOT_HAVE = 20005; //未参加班级
        public const int CLASSBAG_STATUS_PPT = 20007; //班级已结束
        public const int CLASSBAG_NOT_INIT = 20008; //班级还没开始
        public const int CLASSBAG_IS_OVER = 20009; //你已被踢出班级
        public const int CLASSBAG_IS_PUSH = 20010; //已推送
        public const int CLASSBAG_PUSH_FAIL_1 = 20011; //推送异常1
        public const int CLASSBAG_PUSH_FAIL_2 = 20012; //推送异常2

        /// <summary>
        /// Returns text only for ERROR_CANNOT_CONNECT_NETWORK. Every other code, including SUCCEED
        /// and unknown values, yields string.Empty, so callers must treat an empty result as having
        /// no message. It is an instance method, so it needs an ErrorCode object to call.
        /// </summary>
        public string GetErrorCodeToString(int nCode)
        {
            switch (nCode)
            {
                case ERROR_CANNOT_CONNECT_NETWORK:
                    return "网络异常";
                default:
                    break;
            }
            return string.Empty;
        }
    }
}
