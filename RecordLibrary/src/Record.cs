/*
 * Turns pen points into handwriting-recognition requests over a websocket and keeps a cloud note
 * of the same points. initRecord must run first. It gets a recognition key from the sign-in
 * service with an HMAC-signed POST and opens a note through RbtCloud. The socket is opened later,
 * by Recog or Reset. On open, the socket sends an initialization carrying that key, and the reply
 * sets isSuccess, which gates every later send. Recog splits points into strokes and sends a start
 * operation, or a continue operation once the server has returned an instance id; the message
 * handler passes results to the caller's callback and records the instance id that links chunks.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Linq;
using WebSocketSharp;

namespace RecordLibrary
{
    /// <summary>
    /// One instance holds one user's credentials, one socket and one cloud note. The flags
    /// isConnected, isSuccess and isRecoging are written both by the public calls and by the socket
    /// event handlers.
    /// </summary>
    public class Record
    {
        #region User
        // The hosts are settable (sign-in, recognition websocket, cloud note copy) so that a caller can
        // point them at another server; these values are the defaults.
        public static string TRAILS_URL = "https://trails.pen-cloud.example/";
        /// <summary>
        /// Forwards to the static RbtCloud.host_url, so setting it changes the cloud host for every
        /// Record and RbtCloud, not only this one.
        /// </summary>
        public static string CLOUD_URL { get { return RbtCloud.host_url; } set { RbtCloud.host_url = value; } }
        private string m_userId;
        private string m_secrect;
        /// <summary>
        /// Set by initRecord to the user id returned by the sign-in service, and reused by Reset to
        /// open a new cloud note.
        /// </summary>
        private string m_source;
        //获取app_key
        private AuthorizationInfo GetUserAppKey(string userId, string userSecret)
        {
            // Passes its arguments straight to GetAppKey.
            return GetAppKey(userId, userSecret);
        }

        //获取app_key
        private AuthorizationInfo GetAppKey(string userId, string userSecret)
        {
            // Cleared first: pairs left from an earlier initRecord would enter the signature.
            parameterList.Clear();
            // The signed string is built from these name=value pairs; the POST body below carries
            // the same two values as JSON.
            parameterList.Add(string.Format("user_key={0}", userId));
            DateTime epochStart = new System.DateTime(1970, 1, 1);
            TimeSpan timeSpan = DateTime.UtcNow - epochStart;
            // Whole seconds since the epoch start above, read from the UTC clock and rounded by
            // Convert.ToInt32.
            int time = Convert.ToInt32(timeSpan.TotalSeconds);
            parameterList.Add(string.Format("e={0}", time));

            // Pairs are sorted as plain strings, so the signed order is fixed: with user_key=u and
            // e=100, "e=100" sorts before "user_key=u" and the joined string is
            // "e=100&user_key=u".
            parameterList = parameterList.OrderBy(p => p).ToList();

            string paremetersStr = String.Join("&", parameterList.ToArray());
            paremetersStr = MyMethods.UrlEncode(paremetersStr, Encoding.UTF8);

            string path = MyMethods.UrlEncode(TRAILS_URL + "accesses/get", Encoding.UTF8);
            string method = "POST";
            string body = "";

            // The signed request is the method, the encoded URL and the encoded parameters joined
            // by "&", so it starts with "POST&" followed by the encoded address.
            string requestStr = string.Format("{0}&{1}&{2}", method, path, paremetersStr);
            // The HMAC key is the user secret, then "&", then the body string; the body is empty
            // here, so the key is the secret with a trailing "&".
            string secretKey = string.Format("{0}&{1}", userSecret, body);

            string signature = MyMethods.ToBase64hmac(requestStr, secretKey);

            PostAccess postAccess = new PostAccess();
            postAccess.user_key = userId;
            postAccess.e = time.ToString();

            string postData = SerializeHelper.JsonSerializer<PostAccess>(postAccess);

            // The signature travels with the JSON body. The data part of the reply supplies
            // recog_key and user_id, which initRecord reads.
            string jsonString = MyMethods.HttpPostData(TRAILS_URL + "accesses/get", signature, postData);
            ParseAuthorization authori = SerializeHelper.JsonDeserialize<ParseAuthorization>(jsonString);
            AuthorizationInfo info = authori.data;
            return info;
        }
        #endregion

        #region Socket
        /// <summary>
        /// Shared with GetAppKey, which clears, fills and replaces this list on every call.
        /// </summary>
        private List<string> parameterList = new List<string>();//接口参数
        public static string WEBSOCKET_URL = "wss://hwr.recognition.example/api/v3.0/recognition/ws/";
        /// <summary>
        /// Created by Connect and set back to null by Destroy; while it is non-null, Connect does
        /// nothing.
        /// </summary>
        private WebSocket mWebSocket;
        private string mKey;
        private string mLanguage;
        private RbtCloud rCloud = null;
        private bool isConnected = false;   //连接是否正常
        public bool IsConnected
        {
            get { return isConnected; }
        }
        private bool isSuccess = false; //是否通过初始化
        public bool IsSuccess
        {
            get { return isSuccess; }
        }
        /// <summary>
        /// True while the earlier chunks of a large batch are being sent. While it is true,
        /// recognition results update InstanceId but are not passed to the callback.
        /// </summary>
        private bool isRecoging = false; //是否正在发送手写点

        /// <summary>
        /// Set from the reply to a reset operation and cleared by any recognition result.
        /// </summary>
        public bool IsReset
        {
            get; private set;
        }

        public Record(string userId, string secrect)
        {
            this.m_userId = userId;
            this.m_secrect = secrect;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="_language">语言</param>
        public bool initRecord(RecogCallback callback, eLanguage _language)
        {
            // The switch below maps both text languages to TEXT and math to MATH; a language not
            // listed leaves DataRecogType as it was. The enum name becomes mLanguage, which text
            // start operations send to the server.
            onRecogCallback = callback;

            //RecogType
            switch (_language)
            {
                case eLanguage.en_US:
                case eLanguage.zh_CN:
                    DataRecogType = RecogType.TEXT;
                    break;
                case eLanguage.math:
                    DataRecogType = RecogType.MATH;
                    break;
            }
            mLanguage = _language.ToString();

            //init appKey
            AuthorizationInfo info = GetAppKey(m_userId, m_secrect);

            // An empty recognition key reports an init failure through the callback and leaves
            // mKey, the cloud note and the socket untouched.
            if (string.IsNullOrEmpty(info.recog_key))
            {
                MyScriptResult myScriptResult = new MyScriptResult();
                myScriptResult.type = "init";
                myScriptResult.msg = "init failed, get AppKey is NULL";
                onRecogCallback?.Invoke(eMsgType.WS_INIT, RecogType.OPERATION, myScriptResult);
                return false;
            }
            mKey = info.recog_key;
            m_source = info.user_id;

            // No socket is opened here; the first Recog or Reset connects, and the open handler
            // sends mKey.
            rCloud = new RbtCloud(m_userId, m_secrect, info.user_id);
            rCloud.CreateNote();


            return true;
        }

        /// <summary>
        /// 连接websocket
        /// </summary>
        bool Connect()
        {
            // Only a null socket is connected. When a socket already exists the method returns
            // false, which Recog treats as a failed connect.
            if (mWebSocket == null)
            {
                string url = WEBSOCKET_URL;
                // The endpoint ends in "math" or "text", chosen by DataRecogType when connecting.
                // Reset connects again when it changes the type.
                if (DataRecogType == RecogType.MATH)
                {
                    url += "math";
                }
                else
                {
                    url += "text";
                }
                mWebSocket = new WebSocket(url);
                // Handlers are attached before Connect is called, so the open handler can send the
                // initialization once the socket opens.
                mWebSocket.WaitTime = new TimeSpan(0, 30, 0);
                mWebSocket.OnMessage += OnWebSocketCallback;
                mWebSocket.OnError += OnWebSocketError;
                mWebSocket.OnOpen += OnWebSocketOpen;
                mWebSocket.OnClose += OnWebSocketClose;
                mWebSocket.Connect();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 断开socket连接
        /// </summary>
        public void Destroy()
        {
            // Called by the close and error handlers as well as by callers. With no socket it
            // still clears the instance id and both flags.
            if (mWebSocket != null)
            {
                if (mWebSocket.ReadyState == WebSocketState.Open) mWebSocket.Close();
                mWebSocket = null;
                System.Console.WriteLine("Recognition Destroy " + DataRecogType);
            }
            // Clearing InstanceId makes the next batch send a start operation instead of
            // continuing the old instance. Clearing isSuccess stops RecogData until a new socket
            // opens.
            this.InstanceId = null;
            isSuccess = false;
            isConnected = false;
        }


        /// <summary>
        /// 重置
        /// </summary>
        public bool Reset(eLanguage _language)
        {
            // Reset works only while isSuccess is true, so after Destroy or a failed init reply it
            // returns false without connecting.
            if (!isSuccess) return false;
            RecogType oldType = DataRecogType;
            switch (_language)
            {
                case eLanguage.en_US:
                case eLanguage.zh_CN:
                    DataRecogType = RecogType.TEXT;
                    break;
                case eLanguage.math:
                    DataRecogType = RecogType.MATH;
                    break;
            }
            mLanguage = _language.ToString();

            // Cleared before the reset is sent, so the next Recog starts a new instance.
            this.InstanceId = null;
            // Text and math have their own endpoints, so a change between them connects again to
            // the new one; so does a socket that failed to connect.
            if (DataRecogType != oldType || mWebSocket == null)
            {
                Destroy();
                Connect();
                // isConnected is set only by the open handler, so false here means that handler
                // has not run. The reset is then not sent and no new note is made.
                if (!isConnected) return false;
            }
            // The reply to this reset sets IsReset through the message handler.
            MyScriptOperation_Reset reset = new MyScriptOperation_Reset();
            string data = SerializeHelper.JsonSerializer(reset);
            mWebSocket.Send(data);

            // A new cloud note is opened with the user id saved by initRecord, so later points go
            // to it.
            rCloud = new RbtCloud(m_userId, m_secrect, m_source);
            rCloud.CreateNote();
            return true;
        }

        #endregion

        #region 手写上传

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            // Reading gives the en_US name while no language is set. The setter takes any string,
            // which text start operations send as it is.
            get { return (string.IsNullOrEmpty(mLanguage) ? eLanguage.en_US.ToString() : mLanguage); }
            set { mLanguage = value; }
        }
        /// <summary>
        /// Written by the message handler from each text or math result. RecogData reads it to
        /// choose between start and continue, and Recog polls it while waiting between chunks.
        /// </summary>
        public string InstanceId { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public RecogType DataRecogType { get; set; }
        /// <summary>
        /// 回调函数
        /// </summary>
        public delegate void RecogCallback(eMsgType msgType, RecogType recogType, MyScriptResult result);

        private RecogCallback onRecogCallback; //识别完成后回调
        /// <summary>
        /// 开始识别
        /// </summary>
        public bool Recog(List<RecogPoint> data)
        {
            // Connect returns false when a socket object exists but is not connected, and that
            // failure goes to the callback as a WS_OPEN message.
            if (!isConnected)
            {
                if (!Connect()) {
                    MyScriptResult myScriptResult = new MyScriptResult();
                    myScriptResult.type = "open";
                    myScriptResult.msg = "connected failed";
                    onRecogCallback?.Invoke(eMsgType.WS_OPEN, RecogType.OPERATION, myScriptResult);
                    return false;
                }
            }

            // An open socket keeps isSuccess as its init reply set it, so one whose init failed
            // sends nothing. After a failed connect it is set, so RecogData fails on no socket and
            // Reset may connect again. isConnected follows the socket: a failed connect has already
            // dropped it, and the next call connects again.
            isRecoging = true;
            if (!isConnected) isSuccess = true;
            isConnected = mWebSocket != null;

            try
            {
                // Batches over 8000 points go out in 8000-point chunks, with the rest sent through
                // a recursive call. For example, 20,000 points become 8000, 8000 and 4000.
                // isRecoging stays true until the last chunk, so results for the earlier chunks
                // are not passed to the callback. The next chunk waits for the instance id of this
                // one's result, so that it continues the same instance and the last result covers
                // the whole batch.
                if (data.Count > 8000)
                {
                    List<RecogPoint> firstPoints = data.Take(8000).ToList();
                    RecogData(firstPoints);
                    // Waits at most 10,000 ms. If no id has arrived by then, the next chunk goes
                    // out anyway, and RecogData sends a start operation if InstanceId is still
                    // empty.
                    System.Threading.SpinWait.SpinUntil(() => !string.IsNullOrEmpty(InstanceId), 10000);

                    if (rCloud != null)
                    {
                        // Each chunk is added to the cloud note after it is sent, whether or not a
                        // result has arrived.
                        rCloud.AppendNote(firstPoints);
                    }

                    Recog(data.Skip(8000).ToList());
                }
                else
                {
                    isRecoging = false;
                    // isRecoging is cleared before the last chunk is sent so that its result
                    // reaches the callback. RecogData's return value is not checked, so Recog
                    // returns true even when nothing was sent because isSuccess was false; only an
                    // exception gives false.
                    RecogData(data);

                    if (rCloud != null)
                    {
                        rCloud.AppendNote(data);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// Sends one batch as a single operation, or returns false without sending while isSuccess
        /// is false.
        /// </summary>
        private bool RecogData(List<RecogPoint> data)
        {
            if (!isSuccess) return false;

            List<Input_TimedComponent> inputComp = InputComponent(data);
            string str = string.Empty;
            // A non-empty InstanceId means the server already holds an instance, so a continue
            // operation adds these strokes to it. Continue operations carry no parameters.
            if (!string.IsNullOrEmpty(InstanceId))
            {
                if (DataRecogType == RecogType.MATH)
                {
                    MyScriptOperation_Continue_Math math = new MyScriptOperation_Continue_Math("", "", "", InstanceId);
                    math.components = inputComp;
                    str = SerializeHelper.JsonSerializer(math);
                }
                else
                {
                    MyScriptOperation_Continue_Text text = new MyScriptOperation_Continue_Text("", "", "", InstanceId);
                    OStart_inputUnit inputUnit = new OStart_inputUnit
                    {
                        textInputType = "MULTI_LINE_TEXT",
                        components = inputComp
                    };
                    List<OStart_inputUnit> inputUnits = new List<OStart_inputUnit>();
                    inputUnits.Add(inputUnit);
                    text.inputUnits = inputUnits;
                    str = SerializeHelper.JsonSerializer(text);
                }
            }
            else
            {
                if (DataRecogType == RecogType.MATH)
                {
                    MyScriptOperation_Start_Math math = new MyScriptOperation_Start_Math("", "", "");
                    math.components = inputComp;
                    // Math start operations ask for LaTeX results, with columnar operation off and
                    // no user resources.
                    OStart_parameter_Math parameter = new OStart_parameter_Math
                    {
                        resultTypes = new List<string> { "LATEX" },
                        columnarOperation = false,
                        userResources = new List<string>()
                    };
                    math.parameters = parameter;
                    str = SerializeHelper.JsonSerializer(math);
                }
                else
                {
                    MyScriptOperation_Start_Text text = new MyScriptOperation_Start_Text("", "", "");
                    // Text operations, start and continue alike, wrap all strokes in one
                    // MULTI_LINE_TEXT input unit; the start also adds the language held in
                    // mLanguage.
                    OStart_inputUnit inputUnit = new OStart_inputUnit
                    {
                        textInputType = "MULTI_LINE_TEXT",
                        components = inputComp
                    };
                    OStart_parameter_Text parameter_Text = new OStart_parameter_Text
                    {
                        language = mLanguage
                    };
                    List<OStart_inputUnit> inputUnits = new List<OStart_inputUnit>();
                    inputUnits.Add(inputUnit);
                    text.inputUnits = inputUnits;
                    text.textParameter = parameter_Text;
                    str = SerializeHelper.JsonSerializer(text);
                }
            }
            // The send uses the current socket. A null socket throws here, and Recog catches that
            // and returns false.
            mWebSocket.Send(str);

            return true;
        }

        /// <summary>
        /// Splits points into strokes. A point opens a new stroke when it is the first point or its
        /// bPenStatus is 0 or 16; the stroke built so far is then added if it has coordinates, and
        /// the opening point's own x and y are not kept. Any other point adds its bx and by to the
        /// current stroke. For statuses 0, 5, 5, 16, 5 the result is two strokes, of two points and
        /// one point. The t lists stay empty.
        /// </summary>
        List<Input_TimedComponent> InputComponent(List<RecogPoint> data)
        {
            List<Input_TimedComponent> inputList = new List<Input_TimedComponent>();
            int count = data.Count;
            Input_TimedComponent input = new Input_TimedComponent();
            for (int i = 0; i < count; i++)
            {
                RecogPoint rPoint = data[i];
                if (!(i != 0 && rPoint.bPenStatus != 0) || (rPoint.bPenStatus == 16))
                {
                    // The i != 0 test keeps the first point from reading input.x before this loop
                    // has assigned the lists.
                    if (i != 0 && input.x.Count > 0 && input.y.Count > 0)
                    {
                        // A copy of the finished stroke is added and input becomes a new object
                        // with fresh lists, so the stroke already in inputList keeps its points.
                        inputList.Add((Input_TimedComponent)input.Clone());
                        input = new Input_TimedComponent();
                    }

                    input.type = "stroke";
                    input.x = new List<double>();
                    input.y = new List<double>();
                    input.t = new List<double>();
                }
                else
                {
                    input.x.Add(rPoint.bx);
                    input.y.Add(rPoint.by);
                }
            }
            // A stroke still open at the end of the batch (no closing point after it) is added too.
            if (input.x != null && input.x.Count > 0 && input.y.Count > 0)
            {
                inputList.Add(input);
            }

            return inputList;
        }
        #endregion

        #region Action

        private void OnWebSocketCallback(object sender, MessageEventArgs e)
        {
            // Empty frames are ignored. A frame that does not parse as MyScriptResult is dropped
            // without a callback.
            if (string.IsNullOrEmpty(e.Data)) return;

            eMsgType msgType = eMsgType.WS_MSG;
            MyScriptResult result = null;
            try
            {
                result = SerializeHelper.JsonDeserialize<MyScriptResult>(e.Data);
            }
            catch{}
            if (result != null)
            {
                RecogType recogType = RecogType.OPERATION;
                string type = result.type;
                // result is cleared here, so init and reset callbacks pass null; only a parsed
                // text or math result is passed on.
                result = null;
                if (type == "init")
                {
                    msgType = eMsgType.WS_INIT;
                    MyScriptResponse response = SerializeHelper.JsonDeserialize<MyScriptResponse>(e.Data);
                    // Only the exact result "success" keeps sending enabled; any other result
                    // makes RecogData refuse until a new socket opens.
                    isSuccess = (response.result == "success");
                }
                else if (type == "reset")
                {
                    msgType = eMsgType.WS_RESET;
                    MyScriptResponse response = SerializeHelper.JsonDeserialize<MyScriptResponse>(e.Data);
                    IsReset = (response.result == "success");
                }
                else
                {
                    // Every message other than init and reset counts as a recognition result and
                    // clears IsReset.
                    this.IsReset = false;
                    msgType = eMsgType.WS_RECOG;
                    if (type == "textResult")
                    {
                        try
                        {
                            result = SerializeHelper.JsonDeserialize<MyScriptResult_Text>(e.Data);
                        }
                        catch{}
                        if (result != null)
                        {
                            recogType = RecogType.TEXT;
                            // The instance id is stored even while isRecoging holds back the
                            // callback, and Recog's wait between chunks ends on it.
                            InstanceId = ((MyScriptResult_Text)result).instanceId;
                        }
                    }
                    else if (type == "mathResult")
                    {
                        try
                        {
                            result = SerializeHelper.JsonDeserialize<MyScriptResult_Math>(e.Data);
                        }
                        catch{}
                        if (result != null)
                        {
                            recogType = RecogType.MATH;
                            InstanceId = ((MyScriptResult_Math)result).instanceId;
                        }
                    }
                    if (isRecoging)
                    {
                        return;
                    }
                }
                // A result of another type, or one that fails to parse, still reaches the callback
                // as WS_RECOG with OPERATION and a null result.
                onRecogCallback?.Invoke(msgType, recogType, result);
            }

        }

        private void OnWebSocketOpen(object sender, EventArgs e)
        {
            Console.WriteLine("OnWebSocketOpen:" + DataRecogType);
            isConnected = true;
            // A new socket may send until its init reply says otherwise.
            isSuccess = true;
            //初始化socket
            MyScriptOperation_Initialization initial = new MyScriptOperation_Initialization(mKey);
            // mKey is set only by initRecord, so the initialization sent here carries whatever key
            // initRecord stored.
            string data = SerializeHelper.JsonSerializer(initial);
            mWebSocket.Send(data);

            //回调函数
            MyScriptResult result = new MyScriptResult();
            result.type = "open";
            onRecogCallback?.Invoke(eMsgType.WS_OPEN, RecogType.OPERATION, result);
        }

        private void OnWebSocketClose(object sender, EventArgs e)
        {
            Console.WriteLine("OnWebSocketClose:" + DataRecogType);
            // Destroy runs before the callback, so a handler that calls Recog or Reset sees no
            // socket and cleared flags.
            Destroy();

            MyScriptResult result = new MyScriptResult();
            result.type = "close";
            onRecogCallback?.Invoke(eMsgType.WS_CLOSE, RecogType.OPERATION, result);
        }

        private void OnWebSocketError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            Console.WriteLine("OnWebSocketError " + DataRecogType + ":\n" + e.Message);
            Destroy();

            MyScriptResult result = new MyScriptResult();
            result.type = "error";
            // The error's exception message goes into msg, after Destroy has already dropped the
            // socket.
            result.msg = e.Exception.Message;
            onRecogCallback?.Invoke(eMsgType.WS_ERROR, RecogType.OPERATION, result);
        }
        #endregion
    }
}
