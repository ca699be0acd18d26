/*
 * Builds a temporary practice question for a class bag and posts it to the server's practice
 * endpoint. The constructor calls SetSubjectType, which fills Title and the wire type string, and
 * then serializes a ParamHandWrite or ParamChoices built from that Title into que. SendAsync posts
 * the object on a background worker, reads status from the JSON reply and reports through the
 * callback. A status of 1 is handed over as NormalError, and a status of 0 as
 * RetProtocolTempPractice.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.views;
using FendaRio.ZhuGe.Module;
using System;

namespace FendaRio.Protocol
{
    public class ProtocolTempPractice : RequestBase
    {
        /// <summary>
        /// JSON text of the question content, produced by ParamHandWrite or ParamChoices in the
        /// constructors.
        /// </summary>
        private string _que;

        /// <summary>
        /// Wire name of the question kind, exposed as the type property and set only through
        /// SetSubjectType.
        /// </summary>
        private string _typeName;

        private string _classbag;

        private string _title;

        /// <summary>
        /// Reachable only through GetSubjectType and SetSubjectType, not through a property.
        /// </summary>
        private PRACTICE_TYPE _type;

        public string que
        {
            get => this._que;
            set => this._que = value;
        }

        public string type
        {
            get => this._typeName;
            set => this._typeName = value;
        }

        public string classbag
        {
            get => this._classbag;
            set => this._classbag = value;
        }

        /// <summary>
        /// Private: used only as the title inside que and as the name of the status 0 analytics
        /// event.
        /// </summary>
        private string Title
        {
            get => this._title;
            set => this._title = value;
        }

        public PRACTICE_TYPE GetSubjectType()
        {
            return this._type;
        }

        public void SetSubjectType(PRACTICE_TYPE value)
        {
            this._type = value;

            // A kind not listed here leaves Title and type unchanged, so in a new object both stay
            // null and que is serialized with a null title.
            switch (this._type)
            {
                case PRACTICE_TYPE.SINGLE:
                    this.Title = "单选题";
                    this.type = "select";
                    break;
                case PRACTICE_TYPE.MULTICHOICE:
                    this.Title = "多选题";
                    this.type = "multiselect";
                    break;
                case PRACTICE_TYPE.HANDWRITE:
                    this.Title = "手写题";
                    this.type = "write";
                    break;
            }
        }

        public ProtocolTempPractice(string _classbag, PRACTICE_TYPE type = PRACTICE_TYPE.HANDWRITE)
        {
            this.classbag = _classbag;
            // Must run before the question content is built, because the ParamHandWrite below
            // reads the Title set here.
            SetSubjectType(type);

            ParamHandWrite param = new ParamHandWrite(this.Title);
            this.que = param.ToJsonString();
        }

        public ProtocolTempPractice(string _classbag, string imageurl, string num1, string num2, PRACTICE_TYPE type)
        {
            this.classbag = _classbag;
            SetSubjectType(type);

            // For MULTICHOICE, que becomes one JSON object holding the title, imageurl, num1 and
            // num2 string fields.
            ParamChoices param = new ParamChoices(this.Title, imageurl, num1, num2);
            this.que = param.ToJsonString();
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            // With a null callback nothing is posted at all.
            if (callback != null)
            {
                DelegatePost dgGetHandler = delegate
                {
                    try
                    {
                        string responseFromServer = HttpRequest.PostUrl<ProtocolTempPractice>("/wisepc/index/practice", this);
                        JObject jobject = JObject.Parse(responseFromServer);

                        int status = jobject.SelectToken("status").Value<int>();
                        int intend = 0;
                        // Status 1 needs data.intend to parse as an int; a missing data object or
                        // a non-numeric intend throws and is reported by the general catch below.
                        if (status == 1)
                        {
                            var contents = (JObject)jobject["data"];
                            JToken content = contents["intend"];
                            intend = int.Parse(content.ToString());
                            NormalError respond = JsonConvert.DeserializeObject<NormalError>(responseFromServer);
                            callback(status, intend, respond);
                        }
                        else if (status == 0)
                        {
                            // Status 0 records an analytics event with Title, and intend stays 0;
                            // any status other than 0 or 1 returns without calling the callback.
                            ZGCourse zg = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ZGCourse>();
                            zg.EventTempClass(this.Title);
                            RetProtocolTempPractice respond = JsonConvert.DeserializeObject<RetProtocolTempPractice>(responseFromServer);
                            callback(status, intend, respond);
                        }
                    }
                    catch (WelnetorException errorResponse)
                    {
                        // Every WelnetorException is logged and passed to the callback, but only
                        // the no-network case also sends PublishFail to WindowCourse.
                        if (errorResponse.Intend == ErrorCode.ERROR_CANNOT_CONNECT_NETWORK)
                        {
                            CmdMessagePack cmdPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), "",
                                "PublishFail");

                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cmdPack, "CmdFromContainer");
                        }
                        logHelper.Error(this.GetType(), "", errorResponse);
                        callback(errorResponse.Status, errorResponse.Intend, errorResponse.Message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        logHelper.Error(this.GetType(), "", ex);
                        // Covers JSON parse errors and missing tokens, passing the exception
                        // object itself as the third argument.
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                    }
                };
                // BeginInvoke returns at once, so the callback runs on a thread-pool thread, not
                // on the caller's thread.
                dgGetHandler.BeginInvoke(null, null);
            }
        }
    }

    /// <summary>
    /// 手写题题目内容，作为que发送
    /// </summary>
    public class ParamHandWrite
    {
        public string title { get; set; }

        public ParamHandWrite(string _title)
        {
            title = _title;
        }

        /// <summary>
        /// Serializes the public properties, so que looks like {"title": ...}.
        /// </summary>
        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// 选择题题目内容，作为que发送
    /// </summary>
    public class ParamChoices
    {
        public string title { get; set; }
        public string imageurl { get; set; }
        public string num1 { get; set; }
        public string num2 { get; set; }

        public ParamChoices(string _title, string _imageurl, string _num1, string _num2)
        {
            title = _title;
            imageurl = _imageurl;
            num1 = _num1;
            num2 = _num2;
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    //服务器返回数据，msg为作答ID
    public class RetProtocolTempPractice : ReceiveBase
    {
        /// <summary>
        /// Filled from the reply's data object when status is 0.
        /// </summary>
        public Data data { get; set; }

        public class Data
        {
            public string msg { get; set; }
        }
    }
}
