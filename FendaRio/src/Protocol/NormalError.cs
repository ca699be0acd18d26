/*
 * Holds the status-1 reply body, with intend and error_msg kept as strings.
 */
namespace FendaRio.Protocol
{
    /// <summary>
    /// 普通错误返回
    /// </summary>
    public class NormalError
    {
       
        /// <summary>
        /// Json.NET matches property names case-insensitively when deserializing, so the reply's
        /// lowercase "data" key fills Data.
        /// </summary>
        private ErrorData m_data;
        /// <summary>
        /// 返回数据
        /// </summary>
        public ErrorData Data
        {
            get { return m_data; }
            set { m_data = value; }
        }
        /// <summary>
        /// 错误返回
        /// </summary>
        public class ErrorData
        {
            // 根据返回的INTEND用来判断登录错误是由什么问题引起的
            /// <summary>
            /// 错误码
            /// </summary>
            private string m_intend;
            /// <summary>
            /// 错误信息
            /// </summary>
            private string m_error_msg;

            public string intend
            {
                get { return m_intend; }
                set { m_intend = value; }
            }

            public string error_msg
            {
                get { return m_error_msg; }
                set { m_error_msg = value; }
            }
        }
    }
}
