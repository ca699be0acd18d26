/*
 * Asks the server for the homework now being executed and turns its JSON reply into a status, an
 * intend code and a payload object. SendAsync runs the POST on a delegate started with BeginInvoke
 * and reports through the callback. Send blocks and hands back its results through out parameters.
 * Both read status from the reply and parse data.intend as an integer only when status equals 1.
 * RetExaming, ExamingItem and their nested classes describe the reply's data, including
 * per-student answers and a vote list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.PaperPen;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 获取执行中作业
    /// </summary>
    public class ProtocolGetExaming:RequestBase
    {
        /// <summary>
        /// Backing field for id. The constructor stores its argument here without any check, so
        /// callers must pass "0" themselves when there is no id.
        /// </summary>
        private string _id;

        /// <summary>
        /// id,没有就传0
        /// </summary>
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public ProtocolGetExaming(string _id)
        {
            this.id = _id;
        }

        /// <summary>
        /// Returns at once with no request when callback is null. Otherwise the work runs on a
        /// delegate started by BeginInvoke, so the callback fires on that worker thread and not on
        /// the caller's thread.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback == null)
                return;

            DelegatePost del = new DelegatePost((() =>
            {
                try
                {
                    //回复成功，解析jso
                    string json = HttpRequest.PostUrl("/wisepc/index/ajexeres", this);

                    // If the reply is not a JSON object, Parse or this cast throws. The general
                    // catch then reports INNER_ERROR with ERROR_CANNOT_DECODE_JSON.
                    JObject jo = (JObject)JToken.Parse(json);
                    // A missing or non-numeric status token makes this int conversion throw, which
                    // also ends in the general catch.
                    int status = (int)jo.SelectToken("status");

                    // intend stays 0 for every status other than 1.
                    int intend = 0;
                    if (status == 1)
                    {
                        //成功
                        IDictionary<string, JToken> data = (JObject)jo["data"];
                        // If data has no intend entry, tk is null and the ToString call throws. If
                        // intend is not an integer string, int.Parse throws. In both cases the
                        // general catch runs instead of a status-1 callback. For example,
                        // "data":{"intend":"3"} gives intend 3.
                        JToken tk = data["intend"];
                        intend = int.Parse(tk.ToString());
                        callback(status, intend, JsonConvert.DeserializeObject<NormalError>(json));
                    }
                    else
                    {
                        callback(status, intend, JsonConvert.DeserializeObject<RetExaming>(json));
                    }
                }
                catch (WelnetorException e)
                {
                    // Only failures whose message contains this text are broadcast on the
                    // NETWORK_ERROR token. Every WelnetorException is still logged and passed to
                    // the callback with its message as the payload.
                    if (e.Message.Contains("网络异常"))
                    {
                        var msg = new CmdMessagePack(this.GetType(), typeof(StuAnswerControl), "", e.Message);
                        Messenger.Default.Send(msg, "NETWORK_ERROR");
                    }
                    logHelper.Error(this.GetType(), "", e);
                    // The status and intend carried by the exception are passed through, with its
                    // message as the payload, rather than the fixed ErrorCode values.
                    callback(e.Status, e.Intend, e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    logHelper.Error(this.GetType(), "", e);
                    // Every other failure, such as unparsable JSON or missing fields, is reported
                    // with these fixed codes and the exception object itself as the payload.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                }
            }));
            // The null arguments mean there is no completion callback and no state. EndInvoke is
            // never called, so results arrive only through callback.
            del.BeginInvoke(null, null);
        }


        /// <summary>
        /// 请求执行中作业,平板使用，返回value是状态：-2数据异常，-1用户未登录，0没有执行中 1有执行中，2老师取消作业
        /// </summary>
        /// <returns></returns>
        public object Send(out int status, out int intend, string url = "/wisepc/index/ajexeres")
        {
            // intend is set here because an out parameter must be assigned on every path. status
            // is assigned in each branch instead.
            intend = 0;
            try
            {
                //回复成功，解析jso
                string json = HttpRequest.PostUrl(url, this);
                JObject jo = (JObject)JToken.Parse(json);
                status = (int)jo.SelectToken("status");

                if (status == 1)
                {
                    //成功
                    IDictionary<string, JToken> data = (JObject)jo["data"];
                    JToken tk = data["intend"];
                    intend = int.Parse(tk.ToString());
                    return JsonConvert.DeserializeObject<NormalError>(json);
                }

                // Every status other than 1 ends here with intend still 0.
                return JsonConvert.DeserializeObject<RetExaming>(json);
            }
            catch (WelnetorException e)
            {
                logHelper.Error(this.GetType(), "", e);
                status = e.Status;
                intend = e.Intend;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                logHelper.Error(this.GetType(), "", e);
                status = ErrorCode.INNER_ERROR;
                intend = ErrorCode.ERROR_CANNOT_DECODE_JSON; // 网络错误
            }
            // This line is reached only after a caught exception. A null return therefore always
            // comes with status and intend taken from the exception or from the ErrorCode
            // constants.
            return null;
        }
    }
    //端口发回作业结果
    public class RetExaming : ReceiveBase
    {
        private ExamingItem _data;

        public ExamingItem data
        {
            get { return _data; }
            set { _data = value; }
        }
    }

    /// <summary>
    /// 作业执行项数据
    /// </summary>
    public class ExamingItem
    {
        public string isvote { get; set; }      //是否投票 yes/no
        public string type { get; set; }        //作业类型,type = 0 表示普通作业，1表示课堂练习
        public string ispush { get; set; }      //是否推送 yes/no
        public string status { get; set; }      //状态 finish:执行完成 doing:执行中
        public string time { get; set; }        //作业开始时间(时间戳)
        /// <summary>
        /// Both timestamps are strings, so the countdown described beside endTime needs both parsed
        /// first. For example, endTime "1600" and nowtime "1000" give an initial value of 600.
        /// </summary>
        public string nowtime { get; set; }     //当前服务器时间戳(平板的执行中时钟同步服务器时间戳)
        public string endTime { get; set; }     //执行截止时间戳(平板的执行中时钟通过 endTime - nowTime作为倒数初始值)
        public string score { get; set; }       // 获取多少分,这个字段现在已经没有了，下划线到答题卡最底部
        public string classid { get; set; }     //收发班级我ID
        public string exelRate { get; set; }    //执行百分率
        public string passRate { get; set; }    //及格率
        public string totaluser { get; set; }   //班级总人数
        public string submitcount { get; set; } //提交总人数
        /// <summary>
        /// Stays null when the reply has no list, so check it before iterating.
        /// </summary>
        private List<StudentAnsItem> _list;

        /// <summary>
        /// 作业答题列表
        /// </summary>
        public List<StudentAnsItem> list
        {
            get { return _list; }
            set { _list = value; }
        }

        /// <summary>
        /// 投票列表
        /// </summary>
        public Vote votelist { get; set; }

        /// <summary>
        /// Every field is a string, including score and duration, so numeric use needs parsing.
        /// </summary>
        public class StudentAnsItem
        {
              public string status { get; set; }   //nosubmit:没提交 exeing:执行中 finish:执行完成
              public string nicename { get; set; }  //学生名称
              public string uid { get; set; }       //学生ID
              public string score { get; set; }     //获取多少分
              public string duration { get; set; }  //执行时间
        }

        /// <summary>
        /// Nests as Vote, then Que, then Item. A vote has a title and questions. Each question has
        /// an ask and a key, and each option has a key, text and count, all stored as strings.
        /// </summary>
        public class Vote
        {
            public string title { get; set; }  //投票标题
            public List<Que> ques { get; set; }  //title 、 items 投票题目选项
            public class Que
            {
                public string ask { get; set; }      //投票题目
                public string key { get; set; }      //投票选项编号
                public List<Item> items { get; set; }   //item 投票选项
                public class Item
                {
                    public string key { get; set; }      //投票选项编号
                    public string txt { get; set; }   //投票选项内容
                    public string count { get; set; }    //投票数量
                }
            }
        }
    }

}
