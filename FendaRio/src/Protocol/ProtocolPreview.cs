/*
 * Asks the server for a preview of a key on a background thread and hands the parsed reply to a
 * callback supplied by the caller. SendAsync posts this object and reads the top-level status. On
 * success it reports the intend count. On failure it uses the data.biz code to choose a reply
 * type, which Json.NET fills from the same response. Most reply types then turn a student's
 * multi-line answer text, split into lines by CommonConvert, into JSON strings tagged with the ids
 * from the reply. A reply object therefore needs its data populated by that deserialization before
 * any of its converter methods is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 预览
    /// </summary>
    public class ProtocolPreview : RequestBase
    {
        private string _key;

        public string key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// The parameter shadows the field's name, so the value is stored through the key property.
        /// </summary>
        public ProtocolPreview(string _key)
        {
            key = _key;
        }

        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="callback"></param>
        public void SendAsync(RespondCallbackHandler callback)
        {
            // With a null callback no request is made at all, and in every case the method returns
            // before the request finishes.
            if (callback != null)
            {
                // The request, the parsing and the dispatch all run inside this delegate, which
                // BeginInvoke starts asynchronously, so callback is called on a background thread
                // rather than on the caller's.
                DelegatePost p = new DelegatePost(()=> {
                    string result = "";
                    try
                    {
                        // 加锁暂停后台上传数据库，否则会阻塞该命令响应
                        lock (App.lockobj)
                        {
                            // The whole instance is passed as the request. The lock is held only
                            // for the network call, not for parsing or for the callback.
                            result = HttpRequest.PostUrl("/wisepc/index/preview", this);
                        }
                    
                        // If the status token is missing, SelectToken yields null and the Value
                        // call throws, so control goes to the catch below.
                        JObject val = JObject.Parse(result);
                        int status = val.SelectToken("status").Value<int>();
                        // intends is only filled on success, and every failure branch passes 0.
                        int intends = 0;
                        if (status == 1)           // success
                        {
                            var dataObj = (JObject)val["data"];
                            var intend = dataObj["intend"];
                            // intend is read as text and then parsed, so both the JSON number 2
                            // and the string "2" give 2, while a non-integer throws into the
                            // catch.
                            intends = int.Parse(intend.ToString());
                            // The full response, not just its data object, is deserialized into
                            // NormalError.
                            NormalError info = JsonConvert.DeserializeObject<NormalError>(result);
                            callback(status, intends, info);
                        }
                        else        // fail
                        {
                            // On failure, data must be a JSON object that holds biz. Otherwise the
                            // cast or the lookup throws and the catch reports INNER_ERROR.
                            var dataObj = (JObject)val["data"];
                            var biz = dataObj["biz"];
                            // biz is compared as text, so matches are exact. "030" below would not
                            // match a numeric 30, and a missing biz makes ToString throw.
                            if (biz.ToString() == "336") //文章
                            {
                                RetPreviewArtical info = JsonConvert.DeserializeObject<RetPreviewArtical>(result);
                                callback(status, intends, info);
                            }
                            else
                            {
                                // Codes 1, 6 and 9 share the custom choice and fill-in reply
                                // shape.
                                if (biz.ToString() == "1" ||
                                    biz.ToString() == "6" ||
                                    biz.ToString() == "9")  //自定义
                                {
                                    RetPreviewDIY info = JsonConvert.DeserializeObject<RetPreviewDIY>(result);
                                    callback(status, intends, info);
                                }
                                else if (biz.ToString() == "5") //自定义跟读朗读背诵
                                {
                                    RetPreviewDIY_ANS info = JsonConvert.DeserializeObject<RetPreviewDIY_ANS>(result);
                                    callback(status, intends, info);
                                }
                                else if (biz.ToString() == "030") //随堂练听写
                                {
                                    RetPreviewWordsListenWrite info = JsonConvert.DeserializeObject<RetPreviewWordsListenWrite>(result);
                                    callback(status, intends, info);
                                }
                                else
                                {
                                    // Any biz code not listed above falls back to RetPreviewOther,
                                    // whose data holds the general question list.
                                    RetPreviewOther info = JsonConvert.DeserializeObject<RetPreviewOther>(result);
                                    callback(status, intends, info);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, whether from the network, from parsing or from the
                        // callback itself, is logged and reported below.
                        System.Console.WriteLine(ex.Message);
                        FendaRio.Common.logHelper.Error(this.GetType(), "", ex);
                        // INNER_ERROR is sent as both status and intends, with the exception as
                        // the payload. If the callback itself threw, this calls it a second time.
                        callback(ErrorCode.INNER_ERROR, ErrorCode.INNER_ERROR, ex);
                    }
                 
                });

                // No completion callback or state object is given, so results reach the caller
                // only through callback.
                p.BeginInvoke(null, null);
            }
        }

        //解析工具
        public abstract class CommonConvert
        {
            /// <summary>
            /// Trims the text, then splits it into lines on both LF and CRLF. For example, "A",
            /// CRLF, CRLF, "B " gives ["A", "", "B"]. Empty or whitespace-only input gives an empty
            /// list, and null throws at Trim.
            /// </summary>
            public static System.Collections.Generic.List<string> ConvertStringToList(string strResult)
            {
                string[] strArray = null;
                strResult = strResult.Trim();
                if (strResult.Count() > 0)
                {
                    // Trimming first drops leading and trailing blank lines. Blank lines in the
                    // middle survive as empty strings because of StringSplitOptions.None, so later
                    // answers keep their positions.
                    strArray = strResult.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.None); //多个 \n \r\n换行问题
                }
                return strArray == null ? new System.Collections.Generic.List<string>() : strArray.ToList<string>();
            }

            /// <summary>
            /// Takes the same steps and gives the same result as ConvertStringToList. Every
            /// converter below that splits answer lines calls this one.
            /// </summary>
            public static System.Collections.Generic.List<string> SpecialConvertStringToList(string strResult)
            {
                string[] strArray = null;
                strResult = strResult.Trim();
                if (strResult.Count() > 0)
                {
                    strArray = strResult.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.None); //多个 \n \r\n换行问题
                }
                return strArray == null ? new System.Collections.Generic.List<string>() : strArray.ToList<string>();
            }
        }

        //Item返回值
        public class RetPreviewArtical : ReceiveBase
        {
            private Preview_L1 _data;
            /// <summary>
            /// Filled by Json.NET from the response's data object when SendAsync matches biz 336.
            /// </summary>
            public Protocol.ProtocolPreview.RetPreviewArtical.Preview_L1 data
            {
                get { return _data; }
                set { _data = value; }
            }

            public class Preview_L1
            {
                private string _biz;
                private string _id;
                private string _path;
                private string _timuID;
                public string biz
                {
                    get { return _biz; }
                    set { _biz = value; }
                }
                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }
                public string path
                {
                    get { return _path; }
                    set { _path = value; }
                }
                public string timuID
                {
                    get { return _timuID; }
                    set { _timuID = value; }
                }
            }
            //把答案解析成这样包装的字符串传给平板
            //"{\"1\":\"1. de  2.5*[很长][很长]][很长]][很长]][很长]][很长]]\"}";
            public string AnsPackCoverter(string strAnswer)
            {
                // Wraps the whole answer under the article's id as a one-entry JSON object, so id
                // "7" and answer "x" give {"7":"x"}. A null data throws here, and a null id throws
                // from the dictionary.
                return JsonConvert.SerializeObject(new Dictionary<string, string>() {
                    { this.data.id, strAnswer },
                });
            }
        }

        public class RetPreviewOther : ReceiveBase
        {
            private Data _data;
            public Protocol.ProtocolPreview.RetPreviewOther.Data data
            {
                get { return _data; }
                set { _data = value; }
            }

            //选择题
            public string AnsPackCoverter_Selector(string uid,string retResult)
            {
                // Line n of retResult is taken as the student's answer to entry n of qus_item.
                List<string> myAnswer = CommonConvert.SpecialConvertStringToList(retResult);  //我的答案
                // One WelnetorChoice carries every question, and its ans map is keyed by each
                // question's id.
                WelnetorChoice Result = new WelnetorChoice();
                Result.uid = uid;
                Result.id = data.id;
                Result.biz = data.biz;
                Result.key = data.key;
                foreach (Data.Question.QItem eg in data.question.qus_item)
                {
                    var tempAns = new WelnetorChoice.Ans();
                    // IndexOf finds the item by reference, because QItem does not override Equals.
                    // It therefore equals the loop position as long as the list holds distinct
                    // objects.
                    var index = data.question.qus_item.IndexOf(eg);
                    // Questions past the last answer line get an empty answer. With three
                    // questions and "A", LF, "B", the answers are "A", "B" and "".
                    tempAns.ans = index > myAnswer.Count - 1 ? "" : myAnswer[index];
                    // orders copies the option keys in the order the reply lists them.
                    foreach (Data.Question.QItem.itemsItem itemsItem in eg.items)
                        tempAns.orders.Add(itemsItem.key);
                    // Dictionary.Add throws if a question id is repeated.
                    Result.ans.Add(eg.id, tempAns);
                }
                // The result is wrapped in a one-element list, so the JSON is an array holding a
                // single object.
                var list = new List<WelnetorChoice>() { Result };                
                return JsonConvert.SerializeObject(list);
            }

            //填空题
            public string AnsPackCoverter_Fillblank(string retResult)
            {
                System.Collections.Generic.List<string> myAnswer = CommonConvert.SpecialConvertStringToList(retResult);  //我的答案   
                var dic = new Dictionary<string, List<string>>();
                // answer arrives as a JSON token. Its text must parse as a JSON array, or
                // JArray.Parse throws, and the array's length sets the number of blanks for that
                // question.
                foreach (Data.Question.QItem item in data.question.qus_item)
                {
                    //答案标准答案
                    JArray ansArray = JArray.Parse(item.answer.ToString());
                    var index = data.question.qus_item.IndexOf(item);

                    List<string> ansList = null;
                    // A student line exists for this question. It is split on single spaces, so
                    // two spaces in a row produce an empty blank.
                    if (index < myAnswer.Count)
                    {
                        //学生的答案与正确答案匹配
                        var itemAns = myAnswer[index].Split(new string[] { Convert.ToString(' '), }, StringSplitOptions.None);
                        // The student's words are fitted to the blank count: fewer words are
                        // padded with empty strings and extra words are dropped. With three
                        // standard answers, "x y" gives ["x","y",""] and "x y z w" gives
                        // ["x","y","z"].
                        if (ansArray.Count >= itemAns.Count())
                        {
                            ansList = new List<string>(itemAns);
                            //mOptionModels数量不足时 要补上学生的答案
                            for (int i = ansArray.Count - itemAns.Count(); i > 0; i--)
                            {
                                ansList.Add("");
                            }
                        }
                        else
                        {
                            ansList = new List<string>(ansArray.Count);
                            for (int i = 0; i < ansArray.Count; i++)
                            {
                                ansList.Add(itemAns[i]);
                            }
                        }
                    }
                    else
                    {
                        // There is no line for this question, so every blank is sent empty.
                        ansList = new List<string>(ansArray.Count);
                        for (int i = 0; i < ansArray.Count; i++)
                        {
                            ansList.Add("");
                        }
                    }

                    if (ansList != null)
                        dic.Add(item.id, ansList);
                }

                // Maps each question id to its list of blanks, for example {"q1":["x","y",""]}. A
                // repeated id throws from Dictionary.Add.
                return JsonConvert.SerializeObject(dic);
            }

            /// <summary>
            /// Shape of the data object in a general reply, whose property names match the JSON
            /// keys Json.NET reads.
            /// </summary>
            public class Data
            {
                private Question _question;
                private string _types;
                private string _biz;
                private string _key;
                private string _id;
                public Protocol.ProtocolPreview.RetPreviewOther.Data.Question question
                {
                    get { return _question; }
                    set { _question = value; }
                }
                public string types
                {
                    get { return _types; }
                    set { _types = value; }
                }
                public string biz
                {
                    get { return _biz; }
                    set { _biz = value; }
                }
                public string key
                {
                    get { return _key; }
                    set { _key = value; }
                }
                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }

                public class Question
                {
                    private System.Collections.Generic.List<QItem> _qus_item;
                    public System.Collections.Generic.List<Protocol.ProtocolPreview.RetPreviewOther.Data.Question.QItem> qus_item
                    {
                        get { return _qus_item; }
                        set { _qus_item = value; }
                    }
                    public class QItem
                    {
                        private string _id;
                        /// <summary>
                        /// Kept as Object so that any JSON shape deserializes.
                        /// AnsPackCoverter_Fillblank only uses its text, parsed as an array.
                        /// </summary>
                        private Object _answer;
                        private System.Collections.Generic.List<itemsItem> _items;
                        public string id
                        {
                            get { return _id; }
                            set { _id = value; }
                        }
                        public Object answer
                        {
                            get { return _answer; }
                            set { _answer = value; }
                        }
                        public System.Collections.Generic.List<Protocol.ProtocolPreview.RetPreviewOther.Data.Question.QItem.itemsItem> items
                        {
                            get { return _items; }
                            set { _items = value; }
                        }

                        public class itemsItem
                        {
                            private string _key;
                            public string key
                            {
                                get { return _key; }
                                set { _key = value; }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Outgoing choice answer. The constructor creates ans so that the converter can add to
            /// it directly.
            /// </summary>
            public class WelnetorChoice
            {
                public string uid { get; set; }
                public string key { get; set; }
                public string biz { get; set; }
                public string id { get; set; }
                public Dictionary<string, Ans> ans { get; set; }

                public WelnetorChoice()
                {
                    ans = new Dictionary<string, Ans>();
                }

                /// <summary>
                /// ans holds the student's answer line for one question, and orders holds that
                /// question's option keys.
                /// </summary>
                public class Ans
                {
                    public string ans { get; set; }
                    public List<string> orders { get; set; }

                    public Ans()
                    {
                        orders = new List<string>();
                    }
                }
            }
        }

        //自定义选择 填空
        public class RetPreviewDIY : ReceiveBase
        {
            private Preview_L1 _data;
            public Protocol.ProtocolPreview.RetPreviewDIY.Preview_L1 data
            {
                get { return _data; }
                set { _data = value; }
            }

            public class Preview_L1
            {
                private string _biz;
                private string _id;
                private string _path;
                private List<Question> _ques;
                public string biz
                {
                    get { return _biz; }
                    set { _biz = value; }
                }
                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }
                public string path
                {
                    get { return _path; }
                    set { _path = value; }
                }
                public List<Question> ques
                {
                    get { return _ques; }
                    set { _ques = value; }
                }

                /// <summary>
                /// key is kept as Object, and no converter here reads it.
                /// </summary>
                public class Question
                {
                    private Object _key;
                    public Object key
                    {
                        get { return _key; }
                        set { _key = value; }
                    }
                }
            }
            //自定义填空返回数据封装
            public string AnsPackCoverter_DIYCHOICE_Fillblank(string retResult)
            {
                // Each answer line becomes one entry, in order. The count is not checked against
                // ques, so lines and questions may differ in number.
                var result = new WelnetorDIYChoice();
                result.biz = data.biz;
                result.id = data.id;
                List<string> myAnswer = CommonConvert.SpecialConvertStringToList(retResult);  //我的答案
                result.ans.AddRange(myAnswer);
                return JsonConvert.SerializeObject(result);
            }

            //自定义多选返回数据封装
            public string AnsPackCoverter_DIYMULTICHOICE(string retResult)
            {
                var result = new WelnetorDIYMutiChoice();
                result.biz = this.data.biz;
                result.id = this.data.id;
                List<string> myAnswer = CommonConvert.SpecialConvertStringToList(retResult);

                foreach (string item in myAnswer)
                {
                    List<string> options = new List<string>();
                    // Each line becomes its own list of single-character options. Letters and
                    // digits are kept one by one and everything else, such as commas or spaces, is
                    // dropped. "A, C" gives ["A","C"], "10" gives ["1","0"], and non-Latin letters
                    // also count as letters.
                    foreach (char ch in item.ToList())
                    {
                        if (char.IsLetterOrDigit(ch))//是否是字母或数字
                            options.Add(ch.ToString());
                    }
                    result.ans.Add(options);
                }

                return JsonConvert.SerializeObject(result);
            }

            public class WelnetorDIYChoice
            {
                public string biz { get; set; }
                public string id { get; set; }
                public List<string> ans { get; set; }

                public WelnetorDIYChoice()
                {
                    ans = new List<string>();                    
                }
            }

            /// <summary>
            /// ans holds one list of option characters per answer line, in line order.
            /// </summary>
            public class WelnetorDIYMutiChoice
            {
                public string biz { get; set; }
                public string id { get; set; }
                public List<List<string>> ans { get; set; }

                public WelnetorDIYMutiChoice()
                {
                    ans = new List<List<string>>();
                }
            }
        }

        //自定义朗读背诵跟读
        public class RetPreviewDIY_ANS : ReceiveBase
        {
            private Preview_L1 _data;
            public Protocol.ProtocolPreview.RetPreviewDIY_ANS.Preview_L1 data
            {
                get { return _data; }
                set { _data = value; }
            }

            public class Preview_L1
            {
                private string _biz;
                private string _id;
                private string _path;
                private Question _ques;
                public string biz
                {
                    get { return _biz; }
                    set { _biz = value; }
                }
                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }
                public string path
                {
                    get { return _path; }
                    set { _path = value; }
                }
                public Question ques
                {
                    get { return _ques; }
                    set { _ques = value; }
                }

                public class Question
                {
                    private string _ask;
                    private string _answer;
                    public string ask
                    {
                        get { return _ask; }
                        set { _ask = value; }
                    }
                    public string answer
                    {
                        get { return _answer; }
                        set { _answer = value; }
                    }
                }
            }

            public string AnsPackCoverter_DIY_ANS(string studentAns)
            {
                // The nested initializer fills the item already created by the WelnetorDIY_ANS
                // constructor. photo is therefore always empty and text carries the student's
                // whole answer, for example {"biz":…,"id":…,"ans":{"text":…,"photo":""}}.
                return JsonConvert.SerializeObject(new WelnetorDIY_ANS() { biz = this.data.biz, id = this.data.id, ans = { photo = "", text = studentAns } });
            }

            public class WelnetorDIY_ANS
            {
                public string biz { get; set; }
                public string id { get; set; }

                /// <summary>
                /// The constructor allocates this item, which lets object initializers set text and
                /// photo without creating it first.
                /// </summary>
                public item ans { get; set; }

                public WelnetorDIY_ANS()
                {
                    ans = new item();
                }

                public class item
                {
                    public string text { get; set; }
                    public string photo { get; set; }
                }
            }
        }

        //随堂练听写，填空题
        public class RetPreviewWordsListenWrite : ReceiveBase
        {
            private Data _data;
            public Protocol.ProtocolPreview.RetPreviewWordsListenWrite.Data data
            {
                get { return _data; }
                set { _data = value; }
            }

            /// <summary>
            /// Unlike the general fill-in converter, this keeps the whole line as a single blank.
            /// Each ques_item id maps to a one-element list holding line n, or "" once the lines
            /// run out. With two items and "cat dog", the result is {id1:["cat dog"], id2:[""]}.
            /// </summary>
            public string AnsPackCoverter_Fillblank(string retResult)
            {
                System.Collections.Generic.List<string> myAnswer = CommonConvert.SpecialConvertStringToList(retResult);  //我的答案   
                var dic = new Dictionary<string, List<string>>();
                foreach (Data.QItem item in data.ques_item)
                {
                    // IndexOf matches by reference, so it equals the loop position while the items
                    // are distinct objects.
                    var index = data.ques_item.IndexOf(item);
                    if (index < myAnswer.Count)
                    {
                        var myans = myAnswer[index];
                        // Dictionary.Add throws if two items share an id.
                        dic.Add(item.id, new List<string>() { myans });
                    }
                    else
                        dic.Add(item.id, new List<string>() { "" });
                }

                return JsonConvert.SerializeObject(dic);
            }

            /// <summary>
            /// Shape of the data object in a dictation reply. Only ques_item ids are used when
            /// packing answers.
            /// </summary>
            public class Data
            {
                private System.Collections.Generic.List<QItem> _ques_item;
                private string _biz;
                private string _key;
                private string _id;
                public System.Collections.Generic.List<Protocol.ProtocolPreview.RetPreviewWordsListenWrite.Data.QItem> ques_item
                {
                    get { return _ques_item; }
                    set { _ques_item = value; }
                }
                public string biz
                {
                    get { return _biz; }
                    set { _biz = value; }
                }
                public string key
                {
                    get { return _key; }
                    set { _key = value; }
                }
                public string id
                {
                    get { return _id; }
                    set { _id = value; }
                }

                public class QItem
                {
                    private string _id;
                    public string id
                    {
                        get { return _id; }
                        set { _id = value; }
                    }
                }
            }
        }
    }
}
