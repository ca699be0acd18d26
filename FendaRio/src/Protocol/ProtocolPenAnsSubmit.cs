/*
 * Builds a pen-answer submission from its constructor arguments and posts it once, on a background
 * thread, to /wisepc/index/submit. The JSON reply, or the failure, is turned into a single call of
 * the caller's callback. The post runs inside a lock on App.lockobj, so it waits for any other
 * request that holds that lock. A status of 1 yields data.intend and a NormalError, and any other
 * status yields a RetPenAnsSubmit with intend left at 0. Failures are logged and passed to the
 * same callback, and network errors also trigger a broadcast message.
 */
using System;
using System.Windows;
using FendaRio.Common;
using FendaRio.PaperPen;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    using System.Collections.Generic;

    /// <summary>
    /// Sends one pen answer to the server. The form carries the public properties' names (so
    /// "method"); the private fields' JsonProperty names, "mehtod" among them, are not sent.
    /// </summary>
    class ProtocolPenAnsSubmit : RequestBase
    {
	[JsonProperty(PropertyName="rid")]
	private string _rid;
	[JsonProperty(PropertyName="ans")]
	private string _ans;
	[JsonProperty(PropertyName="duration")]
	private string _duration;
	[JsonProperty(PropertyName="mehtod")]
	private string _method;
	[JsonProperty(PropertyName="type")]
	private int _type;
	[JsonProperty(PropertyName="pause")]
	private int _pause;
	[JsonProperty(PropertyName="stuid")]
	private string _stu_id;
	[JsonProperty(PropertyName="note_key")]
	private string _note_key;
	[JsonProperty(PropertyName="v")]
	private string _v;

	public string rid {
        get { return this._rid; }
        set { this._rid = value; }
    }
	public string ans {
        get { return this._ans; }
        set { this._ans = value; }
    }
	public string duration {
        get { return this._duration; }
        set { this._duration = value; }
    }
	public string method {
        get { return this._method; }
        set { this._method = value; }
    }
	public int type {
        get { return this._type; }
        set { this._type = value; }
    }
	public int pause {
        get { return this._pause; }
        set { this._pause = value; }
    }

	public string stuid {
		get { return this._stu_id; }
		set { this._stu_id = value; }
	}

	public string note_key {
		get { return _note_key; }
		set { _note_key = value; }
	}

    public string v {
        get { return _v; }
        set { _v = value; }
    }
       

        public ProtocolPenAnsSubmit(string _rid, string _ans, string _duration, string _method, string _stuid, string _note_key, int _type = 0, int _pause = 0)
        {
            rid = _rid;
            ans = _ans;
            duration = _duration;
            method = _method;
            stuid = _stuid;
            type = _type;
            pause = _pause;
			note_key = _note_key;
            // v is not a constructor argument; it is read from the APIver application setting each
            // time an instance is built.
            v = Properties.Settings.Default.APIver;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            DelegatePost dlgPost;

            // With no callback the method returns at once, so nothing is posted to the server.
            if (callback == null) return;

            dlgPost = delegate
            {
                try
                {
                    string tempString = "";
                    // Only the HTTP call sits inside the lock; parsing and the callback happen
                    // after it is released, so a slow callback does not block other requests on
                    // App.lockobj.
                    lock (App.lockobj)
                    {
                        tempString = HttpRequest.PostUrl<ProtocolPenAnsSubmit>(@"/wisepc/index/submit", this);


                    }
                    JObject JObj = JObject.Parse(tempString);
                    // If the reply is not JSON or has no status token, this throws and lands in
                    // the general catch, which reports INNER_ERROR with ERROR_CANNOT_DECODE_JSON.
                    int status = JObj.SelectToken("status").Value<int>();
                    int intend = 0;
                    if (status == 1)
                    {
                        IDictionary<string, JToken> rootVal;
                        rootVal = (JObject)JObj["data"];
                        JToken intendVal = rootVal["intend"];
                 	// intend is taken from data.intend: a reply of
                 	// {"status":1,"data":{"intend":3}} calls back (1, 3, NormalError). A missing
                 	// or non-numeric intend throws and is reported through the general catch.
                 	intend = int.Parse(intendVal.ToString());
                        NormalError Ret = JsonConvert.DeserializeObject<NormalError>(tempString);
                        callback.Invoke(status, intend, Ret);
                    }
                    else
                    {

                       // Any status other than 1 is deserialized as RetPenAnsSubmit and reported
                       // with intend still 0.
                       RetPenAnsSubmit Ret = JsonConvert.DeserializeObject<RetPenAnsSubmit>(tempString);
                       callback.Invoke(status, intend, Ret);
                    }
                }
                catch (WelnetorException ex)
                {
					//此处为了区分是怎么样的异常，用来做弹框提示：网络异常
                    if (ex.Message.Contains("网络异常"))
                    {
                        // The command names StuAnswerControl as its target and is sent on the
                        // NETWORK_ERROR token, so only recipients registered for that token get
                        // it.
                        CmdMessagePack cmd = new CmdMessagePack(this.GetType(), typeof(StuAnswerControl), "", ex.Message);
                        Messenger.Default.Send<CmdMessagePack>(cmd, "NETWORK_ERROR");
                    }
                    else if (ex.Intend == ErrorCode.DATA_ERROR)
                    {//学生作答参数错误
                        logHelper.Info(this.GetType(), "ProtocolPenAnsSubmit_40000_数据返回错误", ex);
                    }

                    // Every WelnetorException is logged as an error here, including the DATA_ERROR
                    // case already logged as info above.
                    logHelper.Error(this.GetType(), "", ex);
                    // On WelnetorException the callback receives the message string as its third
                    // argument, not a reply object.
                    callback.Invoke(ex.Status, ex.Intend, ex.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    // Failures other than WelnetorException pass the exception object itself as
                    // the third callback argument.
                    callback.Invoke(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            };

            // BeginInvoke queues the delegate and returns at once, so the callback runs on a
            // background thread and not on the caller's.
            dlgPost.BeginInvoke(null, null);
        }
    }

      public class RetPenAnsSubmit : ReceiveBase
    {
        private RetPenAnsSubmit.Data _data;
        public RetPenAnsSubmit.Data data
        {
            get { return _data; }
            set { _data = value; }
        }
        public class Data
        {
            private string _status;
            /// <summary>
            /// The reply's "ret" key fills result, while status and score bind by their public
            /// property names.
            /// </summary>
            [JsonProperty(PropertyName = "ret")]
            private string _result;
            private string _score;
            public string status
            {
                get { return _status; }
                set { _status = value;}
            }
            public string result
            {
                get { return _result; }
                set { _result = value; }
            }
            public string score
            {
                get { return _score; }
                set { _score = value; }
            }
        }
    }
}
