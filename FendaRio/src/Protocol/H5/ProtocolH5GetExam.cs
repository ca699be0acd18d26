/*
 * Builds the parameter object for the /wisepc/url/getpage request and returns the parsed reply
 * through the shared RequestBase pipeline. Each constructor picks one of three parameter shapes,
 * each holding a renderpage name and the ids that page needs. The public properties of that object
 * are what gets posted. SendAsync hands the object to SendAsyncBase, which calls OnSucceed for any
 * status other than 1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;

namespace FendaRio.Protocol.H5
{
    class ParamPreview
    {
        string renderpage_cp;
        string key_cp;

        public string renderpage
        {
            get
            {
                return renderpage_cp;
            }

            set
            {
                renderpage_cp = value;
            }
        }

        public string key
        {
            get
            {
                return key_cp;
            }

            set
            {
                key_cp = value;
            }
        }

        /// <summary>
        /// r defaults to question-preview, so ParamPreview(k) alone selects the preview page.
        /// </summary>
        public ParamPreview(string k, string r = "question-preview")
        {
            renderpage = r;
            key = k;
        }
    }

    class ParamAnalyse
    {
        string renderpage_cp;
        string publishid_cp;

        public string renderpage
        {
            get
            {
                return renderpage_cp;
            }

            set
            {
                renderpage_cp = value;
            }
        }

        public string publishid
        {
            get
            {
                return publishid_cp;
            }

            set
            {
                publishid_cp = value;
            }
        }

        public ParamAnalyse(string p, string r = "question-result")
        {
            renderpage = r;
            publishid = p;
        }
    }

    class ParamSingleAnalyse
    {
        string renderpage_cp;
        string publishid_cp;
        string userid_cp;

        public string renderpage
        {
            get
            {
                return renderpage_cp;
            }

            set
            {
                renderpage_cp = value;
            }
        }

        public string publishid
        {
            get
            {
                return publishid_cp;
            }

            set
            {
                publishid_cp = value;
            }
        }

        public string userid
        {
            get
            {
                return userid_cp;
            }

            set
            {
                userid_cp = value;
            }
        }
        public ParamSingleAnalyse(string p, string u, string r = "question-stuResult")
        {
            renderpage = r;
            publishid = p;
            userid = u;
        }
    }

    class ProtocolH5GetExam : RequestBase
    {
        // 请求参数
        object param = null;

        public ProtocolH5GetExam(string key, ExamType type = ExamType.None)
        {
            param = new ParamPreview(key, "question-preview");
        }

        /// <summary>
        /// Two string arguments resolve to this overload, which builds a ParamAnalyse from pubishid
        /// with renderpage question-result.
        /// </summary>
        public ProtocolH5GetExam(string pubishid, string userid, ExamType type = ExamType.None)
        {
            param = new ParamAnalyse(pubishid);
        }

        /// <summary>
        /// Three string arguments select this overload, which builds a ParamSingleAnalyse from
        /// pubishid and userid with renderpage question-stuResult.
        /// </summary>
        public ProtocolH5GetExam(string key, string pubishid, string userid, ExamType type = ExamType.None)
        {
            param = new ParamSingleAnalyse(pubishid, userid);
        }

        /// <summary>
        /// 获取H5页面
        /// </summary>
        /// <param name="callback">请求回调</param>
        public void SendAsync(RespondCallbackHandler callback)
        {
            // When param is null this throws a WelnetorException with INNER_ERROR and
            // ERROR_NO_DATA synchronously on the caller's thread, instead of reporting through
            // callback.
            if (param != null)
                SendAsyncBase(callback, "/wisepc/url/getpage",param);
            else
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_NO_DATA, "param = null");
        }

        /// <summary>
        /// Parses the whole reply into a general object, which is a JObject when the reply is a
        /// JSON object. It passes that object to callback with the status and the intend of 0
        /// supplied by SendAsyncBase. A parse failure surfaces in SendAsyncBase's catch as
        /// INNER_ERROR.
        /// </summary>
        public override void OnSucceed(int status, int nIntend, string strResult, RespondCallbackHandler callback)
        {
            object retobj = JsonConvert.DeserializeObject<object>(strResult);
            callback(status, nIntend, retobj);
        }
    }
}
