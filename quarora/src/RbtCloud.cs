/*
 * Talks to a remote handwriting service over HTTP. Each request builds "key=value" pairs, sorts
 * them, joins them with "&" and encodes them. It then signs "POST&encoded URL&encoded pairs"
 * through MyMethods.ToBase64hmac with a salt made from userSecret, and posts a JSON body carrying
 * the same values. GetAppKey has to run first, because its reply fills source, which CreateNote,
 * AppendNote, the Recog and Cloud methods check before sending; CreateNote then fills note_key,
 * which AppendNote and RecogNote need. Every reply except GetAppKey's goes to resultCallback_tEvt
 * with a numeric key on a new thread, and any exception goes out as a JSON code-500 object under
 * key -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Runtime.Serialization.Json;
using RecordLibrary;

namespace quarora
{
    /// <summary>
    /// Holds one signed-in session: the credentials, the server-assigned source and the current
    /// note key are plain fields shared by every request method, including those running on worker
    /// threads, with no locking around them.
    /// </summary>
    class RbtCloud
    {
        // Settable so that a caller can point the client at another server; these are the defaults.
        public static string TRAILS_URL = "https://trails.notecloud.example/";
        /// <summary>
        /// Base address for every endpoint except "accesses/get", which GetAppKey builds from
        /// TRAILS_URL; changing only one of the two splits the login from the other requests.
        /// </summary>
        public static string host_url = "https://trails.notecloud.example/";

        /// <summary>
        /// Set by GetAppKey and sent as user_key there and as user_id in every later request.
        /// </summary>
        public string userId;
        /// <summary>
        /// Used only as the first half of the signing salt; it is never sent in a request body.
        /// </summary>
        public string userSecret;
        /// <summary>
        /// Filled from the data.user_id field of the GetAppKey reply; an empty value makes the
        /// guarded entry points return without doing anything.
        /// </summary>
        public string source;
        /// <summary>
        /// Set from the CreateNote reply; AppendNote and RecogNote return silently while it is
        /// empty, and CloudCreateNote does not touch it.
        /// </summary>
        public string note_key;
        /// <summary>
        /// Sent as device_type by CreateNote and CloudCreateNote; 74 is used until SetDeviceType
        /// changes it.
        /// </summary>
        private int deviceType = 74;
        /// <summary>
        /// Language string last chosen by CreateNote, CloudCreateNote or requestStartRecogByBlock;
        /// the enum name minus its first four characters, or empty for lan_None.
        /// </summary>
        private string language = "";
        /// <summary>
        /// Last orientation passed to CreateNote or CloudCreateNote, sent as the direct pair.
        /// </summary>
        private int direct = 0;

        /// <summary>
        /// Only GetAppKey uses this field; the other request methods declare a local list of the
        /// same name that hides it.
        /// </summary>
        private List<string> parameterList = new List<string>();
        private List<RecogPoint> pointList;

        /// <summary>
        /// Receives (key, text). Keys raised here are 3 for CreateNote, 4 for CloudCreateNote, 5
        /// for both block-creating calls, 7 for trails, 9 for AppendNote, 13 for
        /// requestStartRecogByBlock, 14 for both note and block recognition results, and -1 for an
        /// exception message.
        /// </summary>
        public event ResultCallback_t resultCallback_tEvt;
        //获取accessKey
        public void GetAppKey(string _userId, string _userSecret, int _userSource)
        {
            // Any failure below, including a reply without a data object, is reported under key
            // -1; a successful login raises no event at all.
            try
            {
                // Stored before the request is sent, so the fields keep the new credentials even
                // when the login fails.
                userId = _userId;
                userSecret = _userSecret;

                // The field list survives between calls, so it has to be emptied or an earlier
                // login's pairs would enter this signature.
                parameterList.Clear();
                parameterList.Add(String.Format("user_key={0}", userId));

                // Unix seconds, taken from UTC. Convert.ToInt32 rounds the fractional
                // seconds. The same value must go into both the signed "e" pair and the body.
                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                    
                // The same integer is later written as a string into the body, so both carry an
                // identical value.
                parameterList.Add(String.Format("e={0}", time));



                // Pairs are sorted as whole "key=value" strings with the default string comparer,
                // so "e=..." comes before "user_key=...".
                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                // The joined string is passed to MyMethods.UrlEncode as a single piece, separators
                // included.
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                // The full URL is encoded the same way before it becomes the middle part of the
                // base string.
                string url = MyMethods.UrlEncode(TRAILS_URL + "accesses/get", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                // Base string has the form "POST&<encoded URL>&<encoded sorted pairs>"; every
                // request method here builds it identically.
                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);
                
                // Salt joins userSecret and keySecret with "&"; keySecret is a local set just
                // above, not an input.
                string salt = String.Format("{0}&{1}", userSecret, keySecret);
                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                // Body fields repeat the signed pairs one for one, with e sent as text.
                PostAccess postModel = new PostAccess();

                postModel.user_key = userId;
                postModel.e = time.ToString();

                string data = SerializeHelper.JsonSerializer<PostAccess>(postModel);

                // The signature travels separately from the JSON body, as the second argument to
                // HttpPostData.
                string resultPost = MyMethods.HttpPostData(TRAILS_URL + "accesses/get", base64Str, data);

                ParseAuthorization pAuthorization = SerializeHelper.JsonDeserialize<ParseAuthorization>(resultPost);

                // A reply without data makes this line throw, so source stays as it was and the
                // catch reports the error.
                source = pAuthorization.data.user_id;
            }
            catch (Exception ex)
            {
                // Errors are raised synchronously on the caller's thread, with code 500 and the
                // exception message serialized as JSON.
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }

        }

        public void SetDeviceType(int device_type)
        {
            // Takes effect only for requests built after this call; a request already running
            // keeps the value it read.
            this.deviceType = device_type;
        }

        //创建纸张
        public void CreateNote(int _direct = 0, int _language = 0, List<BlockAreaInfo> _areaList = null)
        {
            // Without a login, the call returns with no request and no event, so a caller gets no
            // sign that nothing happened.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
            {
                return;
            }

            try
            {
                // Stored in the shared field, so later CloudCreateNote calls without their own
                // value would still overwrite it.
                direct = _direct;
                // An int with no named member formats as its digits, so a short value such as 99
                // makes Substring(4) throw and ends in the catch.
                eLanguage lan = (eLanguage)_language;
                // Drops the four-character prefix of the member name; a member named lan_XY would
                // give "XY".
                language = lan != eLanguage.lan_None ? lan.ToString().Substring(4) : "";

                List<BlockArea> blocks = new List<BlockArea>();
                // A null or empty area list still produces an empty list, so the areas pair is
                // always present.
                if (_areaList != null && _areaList.Count > 0)
                {
                    foreach (var item in _areaList)
                    {
                        // For each area, an explicit Str_language, Str_lexicon or Str_sample
                        // string wins over the enum. Sample names lose their prefix and turn "_"
                        // into "-", so a member named src_a_b gives "a-b".
                        BlockArea block =
                        new BlockArea
                        {
                            key = item.key,
                            x = item.fX,
                            y = item.fY,
                            w = item.fW,
                            h = item.fH,
                            language = !string.IsNullOrEmpty(item.Str_language) ? item.Str_language : item.language == eLanguage.lan_None ? "" : item.language.ToString().Substring(4),
                            lexicon = !string.IsNullOrEmpty(item.Str_lexicon) ? item.Str_lexicon : "",
                            sample = !string.IsNullOrEmpty(item.Str_sample) ? item.Str_sample : item.sample == eSampleSource.src_None ? "" : item.sample.ToString().Substring(4).Replace("_", "-")
                        };
                        blocks.Add(block);
                    }
                }
                
                // The serialized text is used twice, inside the signed pairs and as the body's
                // areas field, so both carry the same JSON string.
                string areasJson = SerializeHelper.JsonSerializer<List<BlockArea>>(blocks);


                // Local list that hides the field of the same name; GetAppKey's pairs cannot leak
                // into this request.
                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("title={0}", time));//一定要与 && e && 的时间戳一致
                parameterList.Add(String.Format("source={0}", source));
                parameterList.Add(String.Format("device_type={0}", deviceType));
                parameterList.Add(String.Format("direct={0}", direct));
                // The raw JSON, quotes and brackets included, goes into the pair before the joined
                // string is encoded.
                parameterList.Add(String.Format("areas={0}", areasJson));
                parameterList.Add(String.Format("language={0}", language));//新建纸张识别语言

                // Sorted by full text, so e comes first and user_id last among these eight pairs.
                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                // Note creation uses host_url, not TRAILS_URL.
                string url = MyMethods.UrlEncode(host_url + "original/create_note", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                // A body value that differs from the signed pair, even by formatting, means the
                // request no longer matches its signature.
                string sign_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(sign_str, salt);

                // Each signed pair has a body field with the same value; e and title are both the
                // timestamp text.
                PostCreate postModel = new PostCreate();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.title = time.ToString();
                postModel.source = source;
                postModel.device_type = deviceType;
                postModel.direct = direct;
                postModel.areas = areasJson;
                postModel.language = language;

                string data = SerializeHelper.JsonSerializer<PostCreate>(postModel);

                // The call blocks the calling thread until the reply arrives.
                string resultPost = MyMethods.HttpPostData(host_url + "original/create_note", base64Str, data);


                // A reply without data or blocks throws here and is reported under key -1 instead
                // of 3, and note_key keeps its old value.
                CreateNoteInfo NoteListInfo = SerializeHelper.JsonDeserialize<CreateNoteInfo>(resultPost);
                CreateDataInfo TempData = NoteListInfo.data;
                List<BlockInfo> blockList = TempData.blocks;

                // This key is what AppendNote and RecogNote later send; a second CreateNote
                // replaces it.
                this.note_key = TempData.note_key;

                // Key 3 marks a CreateNote reply; the whole reply text is passed on unparsed.
                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                setResultInfo.key = 3;
                setResultInfo.data = resultPost;

                // The event runs on its own thread, so a slow handler does not hold up this method
                // and may still be running after it returns.
                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
            }
            catch (Exception ex)
            {
                // Reported on the caller's thread, unlike the success path.
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
        }

        //追加笔迹
        public void AppendNote(List<Hf_Pen_Info> pointList)
        {
            // Both note_key and source must be set, so CreateNote and GetAppKey have to have
            // succeeded first.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source) || string.IsNullOrEmpty(note_key))
            {
                return;
            }

            // The worker thread gets the caller's list object itself, so changes made to it after
            // this call can reach the request.
            System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(requestAppendNote));
            thrEventPress.Start(pointList);

        }

        public void requestAppendNote(Object _data)
        {
            try
            {
                // A null argument makes Count throw below, and that is reported under key -1; an
                // empty list returns with no request and no event.
                List<Hf_Pen_Info> _pointList = _data as List<Hf_Pen_Info>;
                if (_pointList.Count == 0)
                {
                    return;
                }

                // Local list that hides the unused pointList field.
                List<RecogPoint> pointList = new List<RecogPoint>();
                int i = 0;
                // Each pen sample keeps its status s, coordinates x and y and pressure p for the
                // trail encoding.
                foreach (Hf_Pen_Info point in _pointList)
                {
                    RecogPoint item = new RecogPoint();
                    item.bIndex = i;
                    item.bPenStatus = point.s;
                    item.bx = point.x;
                    item.by = point.y;
                    item.bPress = point.p;

                    pointList.Add(item);
                }


                // Only pen-down points and the first pen-up after them reach the encoded string.
                string trailStr = getTrailsBase64(pointList);
                

                // Built on the worker thread, reading the shared userId, note_key and source as
                // they are at this moment.
                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("note_key={0}", note_key));
                parameterList.Add(String.Format("trails={0}", trailStr));
                // draw goes as 1 in the signed pair and as the text "1" in the body.
                parameterList.Add(String.Format("draw={0}", 1));//是否需要绘制点位
                parameterList.Add(String.Format("source={0}", source));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                // Trails are appended to the note identified by note_key at the
                // "original/append_note_trails" endpoint.
                string url = MyMethods.UrlEncode(host_url + "original/append_note_trails", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostAppend postModel = new PostAppend();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.note_key = note_key;
                postModel.trails = trailStr;
                postModel.source = source;
                postModel.draw = "1";

                // Writes the note key and the full Base64 trail to the console on every append.
                Console.WriteLine("note_key:"+ note_key+ ";base64:"+ trailStr);

                string data = SerializeHelper.JsonSerializer<PostAppend>(postModel);
                
                string resultPost = MyMethods.HttpPostData(host_url + "original/append_note_trails", base64Str, data);

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Key 9 marks an append reply; the reply is not parsed here, so the handler sees
                // the server's answer whatever it says.
                setResultInfo.key = 9;
                setResultInfo.data = resultPost;

                // A second thread, started from the worker thread, raises the event.
                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
            }
            catch (Exception ex)
            {
                //这里会得到该线程内引发的异常
                

                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
        }

        //唯一key参见notes对象下的note_key, 内部云端增量创建note， 参数完全由外部指定
        public int CloudCreateNote(ref string _note_key, ref string _block_key, int _language = 0, int _direct = 0)
        {
            // Returns 0 when not logged in, 1 once the reply has been parsed and the callback
            // thread started, and -500 on any exception.
            int result = 0;
            try
            {
                // The check sits inside the try, but return 0 leaves before any request or event.
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
                {
                    return result;
                }

                // Overwrites the shared direct and language fields, so a later
                // requestStartRecogByBlock without a language still resets language itself.
                direct = _direct;
                eLanguage lan = (eLanguage)_language;
                language = lan != eLanguage.lan_None ? lan.ToString().Substring(4) : "";

                // An empty key is replaced by a new GUID string, so the caller gets a key back
                // through the ref parameter even if the request fails later.
                if (string.IsNullOrEmpty(_note_key))
                {
                    _note_key = System.Guid.NewGuid().ToString();
                }
                if (string.IsNullOrEmpty(_block_key))
                {
                    _block_key = System.Guid.NewGuid().ToString();
                }

                // Unlike CreateNote, this request sends no language or areas pair, even though
                // language was just computed.
                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("title={0}", time));
                parameterList.Add(String.Format("source={0}", source));
                parameterList.Add(String.Format("device_type={0}", deviceType));
                parameterList.Add(String.Format("direct={0}", direct));
                // Client-chosen keys are signed like every other pair; the server's reply decides
                // the keys the caller finally gets.
                parameterList.Add(String.Format("note_key={0}", _note_key));
                parameterList.Add(String.Format("block_key={0}", _block_key));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "notes/create", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);
                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostCloudCreate postModel = new PostCloudCreate();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.title = time.ToString();
                postModel.source = source;
                postModel.device_type = deviceType;
                postModel.direct = direct;
                postModel.note_key = _note_key;
                postModel.block_key = _block_key;

                string data = SerializeHelper.JsonSerializer<PostCloudCreate>(postModel);

                string resultPost = MyMethods.HttpPostData(host_url + "notes/create", base64Str, data);

                // The call blocks until the reply; a reply without data or blocks throws and gives
                // -500, although the note may exist on the server.
                CreateNoteInfo NoteListInfo = SerializeHelper.JsonDeserialize<CreateNoteInfo>(resultPost);
                CreateDataInfo TempData = NoteListInfo.data;
                List<BlockInfo> blockList = TempData.blocks;

                // The server's note_key replaces the value passed in or generated above, and
                // this.note_key stays unchanged.
                _note_key = TempData.note_key;
                // With an empty block list, _block_key keeps the caller's value or the GUID made
                // above.
                if (blockList.Count > 0)
                {
                    _block_key = blockList[0].block_key;
                }

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                setResultInfo.key = 4;
                setResultInfo.data = resultPost;

                // Key 4 marks this reply; the handler runs on its own thread and may start after
                // this method has returned 1.
                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
                // Set after the thread starts, so an exception before this point gives -500 with
                // no key-4 event.
                result = 1;
            }
            catch (Exception ex)
            {
                // Every exception maps to the same -500, whatever its cause.
                result = -500;
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }


            return result;
        }

        //唯一key参见blocks对象下的block_key, 内部云端增量创建block， 参数完全由外部指定
        public int CloudCreateBlock(string _note_key, ref string _block_key)
        {
            // Same return codes as CloudCreateNote: 0 not logged in, 1 done, -500 on exception.
            int result = 0;
            try
            {
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
                {
                    return result;
                }

                // Only the block key gets a generated GUID; an empty _note_key is sent as it is.
                if (string.IsNullOrEmpty(_block_key))
                {
                    _block_key = System.Guid.NewGuid().ToString();
                }

                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("source={0}", source));
                // The note key is used as given and is not checked against this.note_key.
                parameterList.Add(String.Format("note_key={0}", _note_key));
                parameterList.Add(String.Format("block_key={0}", _block_key));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "blocks/create", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);
                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostCloudCreateBlock postModel = new PostCloudCreateBlock();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.note_key = _note_key;
                postModel.block_key = _block_key;
                postModel.source = source;

                string data = SerializeHelper.JsonSerializer<PostCloudCreateBlock>(postModel);

                // The call blocks until the reply arrives.
                string resultPost = MyMethods.HttpPostData(host_url + "blocks/create", base64Str, data);


                CreateBlockInfo blockModel = SerializeHelper.JsonDeserialize<CreateBlockInfo>(resultPost);
                // The server's block_key replaces the GUID or caller value; a reply without data
                // throws and returns -500.
                _block_key = blockModel.data.block_key;

                result = 1;

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Key 5 is shared with CloudCreateBlockAutoRecog, so the key alone does not say
                // which call produced the reply.
                setResultInfo.key = 5;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);

            }
            catch (Exception ex)
            {
                // Reaching here after the post means the block may exist on the server although
                // -500 is returned.
                result = -500;
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
            return result;
        }

        //唯一key参见blocks对象下的block_key, 内部云端增量创建block， 参数完全由外部指定
        public int CloudCreateBlockAutoRecog(string _note_key, ref string _block_key, eLanguage _language = eLanguage.lan_None, eSampleSource _sample = eSampleSource.src_None)
        {
            // Creates a block with recognition settings; return codes match CloudCreateBlock.
            // _block_key is only written, never sent.
            int result = 0;
            try
            {
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
                {
                    return result;
                }
                // Local variable hiding the language field, so this call leaves the shared
                // language untouched.
                string language = _language != eLanguage.lan_None ? _language.ToString().Substring(4) : "";
                // Lexicon is always sent empty from this method.
                string lexicon = "";
                // Same prefix removal and "_" to "-" conversion as CreateNote; src_None gives an
                // empty sample.
                string sample = _sample != eSampleSource.src_None ? _sample.ToString().Substring(4).Replace("_", "-") : "";

                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("source={0}", source));
                parameterList.Add(String.Format("note_key={0}", _note_key));
                parameterList.Add(String.Format("language={0}", language));
                parameterList.Add(String.Format("lexicon={0}", lexicon));
                parameterList.Add(String.Format("sample={0}", sample));
                // follow goes as 1 in the signed pair and as the integer 1 in the body.
                parameterList.Add(String.Format("follow={0}", 1));

                // The eight pairs sort as e, follow, language, lexicon, note_key, sample, source,
                // user_id.
                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "blocks/create_and_target", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);
                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostCloudCreateBlockAutoRecog postModel = new PostCloudCreateBlockAutoRecog();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.note_key = _note_key;
                postModel.source = source;
                postModel.language = language;
                postModel.lexicon = lexicon;
                postModel.sample = sample;
                // Matches the signed follow pair.
                postModel.follow = 1;

                string data = SerializeHelper.JsonSerializer<PostCloudCreateBlockAutoRecog>(postModel);

                string resultPost = MyMethods.HttpPostData(host_url + "blocks/create_and_target", base64Str, data);


                // The block_key in the reply becomes the caller's key; a reply without data throws
                // and gives -500.
                CreateBlockInfo blockModel = SerializeHelper.JsonDeserialize<CreateBlockInfo>(resultPost);
                _block_key = blockModel.data.block_key;

                result = 1;

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Same key 5 as plain block creation.
                setResultInfo.key = 5;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);

            }
            catch (Exception ex)
            {
                result = -500;
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
            return result;
        }


        //轨迹数据base64
        public int CloudAddTrailsSingle(string _block_key, List<RecogPoint> pointList)
        {
            // Returns 0 when not logged in, 1 once any reply has come back, -500 on exception; the
            // reply is not parsed, so 1 does not mean the server accepted the points.
            int result = 0;
            try
            {
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
                {
                    return result;
                }

                // A null pointList throws inside the encoder and gives -500; an empty one is
                // encoded and sent as it is.
                string trailStr = getTrailsBase64(pointList);

                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("source={0}", source));
                // The block key is not checked for empty before it is sent.
                parameterList.Add(String.Format("block_key={0}", _block_key));
                // The encoded trail travels under the name data, both in the signed pairs and in
                // the body.
                parameterList.Add(String.Format("data={0}", trailStr));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "trails/create_item", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostCloudCreateTrailsSingle postModel = new PostCloudCreateTrailsSingle();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.block_key = _block_key;
                postModel.data = trailStr;
                postModel.source = source;

                string data = SerializeHelper.JsonSerializer<PostCloudCreateTrailsSingle>(postModel);

                // The call blocks until the reply arrives.
                string resultPost = MyMethods.HttpPostData(host_url + "trails/create_item", base64Str, data);

                // Set before the callback thread starts; only a failure in building the callback
                // info could still change it.
                result = 1;
                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Key 7 marks a trail upload reply.
                setResultInfo.key = 7;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
            }
            catch (Exception ex)
            {
                result = -500;
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }

            return result;
        }

        //启动识别业务
        public void RecogNote()
        {
            // Recognition needs a note from CreateNote; otherwise the call returns with no request
            // and no event.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source) || string.IsNullOrEmpty(note_key))
            {
                return;
            }
            // The request runs on its own thread and reads note_key when it starts, not when
            // RecogNote was called.
            System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ThreadStart(requestRecogNote));
            thrEventPress.Start();
        }

        public void RecogBlock(string block_key)
        {
            // Here the block key is an argument, so this.note_key is not needed.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source)|| string.IsNullOrEmpty(block_key))
            {
                return;
            }
            // The key string is boxed as object for the thread and cast back in requestRecogBlock.
            System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(requestRecogBlock));
            thrEventPress.Start(block_key);
        }

        /// <summary>
        /// Runs on the caller's thread with no login check and returns nothing. Unlike CreateNote,
        /// it ignores the Str_ override strings and always sends an empty lexicon.
        /// </summary>
        public void requestStartRecogByBlock(string block_key, eLanguage _language = eLanguage.lan_None, List<BlockAreaInfo> _areaList = null)
        {
            try
            {
                // Writes the shared language field, which a later CreateNote or CloudCreateNote
                // call overwrites again.
                language = _language != eLanguage.lan_None ? _language.ToString().Substring(4) : "";
                List<BlockArea> areas = new List<BlockArea>();
                if (_areaList != null && _areaList.Count > 0)
                {
                    foreach (var item in _areaList)
                    {
                        // Each area keeps its rectangle and key; sample names drop their prefix
                        // and turn "_" into "-".
                        BlockArea block =
                        new BlockArea
                        {
                            key = item.key,
                            x = item.fX,
                            y = item.fY,
                            w = item.fW,
                            h = item.fH,
                            language = item.language == eLanguage.lan_None ? "" : item.language.ToString().Substring(4),
                            lexicon = "",
                            sample = item.sample == eSampleSource.src_None ? "" : item.sample.ToString().Substring(4).Replace("_", "-")
                        };
                        areas.Add(block);
                    }
                }
                // An empty or null area list still sends a serialized empty list.
                string areasJson = SerializeHelper.JsonSerializer<List<BlockArea>>(areas);


                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("block_key={0}", block_key));
                parameterList.Add(String.Format("source={0}", source));
                parameterList.Add(String.Format("language={0}", language));
                // The pair is named areaStr here, not areas as in CreateNote, and the body field
                // has the same name.
                parameterList.Add(String.Format("areaStr={0}", areasJson));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "blocks/recog", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string sign_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(sign_str, salt);

                PostStartRecog postModel = new PostStartRecog();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.block_key = block_key;
                postModel.source = source;
                postModel.language = language;
                postModel.areaStr = areasJson;

                string data = SerializeHelper.JsonSerializer<PostStartRecog>(postModel);

                // The call blocks until the reply arrives.
                string resultPost = MyMethods.HttpPostData(host_url + "blocks/recog", base64Str, data);

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Key 13 marks a start-recognition reply by block.
                setResultInfo.key = 13;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
            }
            catch (Exception ex)
            {
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
        }

        /// <summary>
        /// Public and without its own checks, so a direct call with an empty note_key still sends
        /// that empty value.
        /// </summary>
        public void requestRecogNote()
        {
            try
            {
                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                // Reads note_key at send time, so a CreateNote finishing meanwhile changes which
                // note is recognized.
                parameterList.Add(String.Format("note_key={0}", note_key));
                parameterList.Add(String.Format("source={0}", source));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "notes/item_recog", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostRecog postModel = new PostRecog();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.note_key = note_key;
                postModel.source = source;
                

                string data = SerializeHelper.JsonSerializer<PostRecog>(postModel);

                string resultPost = MyMethods.HttpPostData(host_url + "notes/item_recog", base64Str, data);

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Key 14 is also used by requestRecogBlock, so note and block results arrive under
                // the same key.
                setResultInfo.key = 14;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);


            }
            catch (Exception ex)
            {
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
        }

        /// <summary>
        /// Requests recognition output for one block; it is started by RecogBlock on its own
        /// thread.
        /// </summary>
        private void requestRecogBlock(Object block_obj)
        {
            try
            {
                // If the thread argument is not a string, block_key is null and the pair is sent
                // as "block_key=".
                string block_key = block_obj as string;

                List<string> parameterList = new List<string>();

                DateTime dt1970_1_1 = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.UtcNow - dt1970_1_1;
                int time = Convert.ToInt32(ts.TotalSeconds);
                parameterList.Add(String.Format("user_id={0}", userId));
                parameterList.Add(String.Format("e={0}", time));
                parameterList.Add(String.Format("block_key={0}", block_key));
                parameterList.Add(String.Format("source={0}", source));

                parameterList = parameterList.OrderBy(p => p).ToList();
                string parameters = String.Join("&", parameterList.ToArray());
                parameters = MyMethods.UrlEncode(parameters, System.Text.Encoding.UTF8);

                string url = MyMethods.UrlEncode(host_url + "blocks/item_outcome", System.Text.Encoding.UTF8);
                string method = "POST";
                string keySecret = "";

                string base_str = String.Format("{0}&{1}&{2}", method, url, parameters);

                string salt = String.Format("{0}&{1}", userSecret, keySecret);

                string base64Str = MyMethods.ToBase64hmac(base_str, salt);

                PostRecogByBlock postModel = new PostRecogByBlock();

                postModel.user_id = userId;
                postModel.e = time.ToString();
                postModel.block_key = block_key;
                postModel.source = source;


                string data = SerializeHelper.JsonSerializer<PostRecogByBlock>(postModel);

                string resultPost = MyMethods.HttpPostData(host_url + "blocks/item_outcome", base64Str, data);

                SetResultCallBackInfo setResultInfo = new SetResultCallBackInfo();
                // Same key 14 as note recognition.
                setResultInfo.key = 14;
                setResultInfo.data = resultPost;

                System.Threading.Thread thrEventPress = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(setResultCallBack));
                thrEventPress.Start(setResultInfo);
            }
            catch (Exception ex)
            {
                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                resultCallback_tEvt?.Invoke(-1, resultStr);
            }
        }

        /// <summary>
        /// Invoked on a new thread for every successful reply. Without a subscriber the result is
        /// dropped. An exception thrown by the handler is reported back to the same handler under
        /// key -1, once: an exception from that call is dropped.
        /// </summary>
        private void setResultCallBack(Object obj)
        {
            try
            {
                SetResultCallBackInfo info = obj as SetResultCallBackInfo;

                if (resultCallback_tEvt != null)
                {
                    resultCallback_tEvt(info.key, info.data);
                }
            }
            catch (Exception ex)
            {
                //这里会得到该线程内引发的异常

                ResultInfo resultInfo = new ResultInfo();
                resultInfo.code = 500;
                resultInfo.msg = ex.Message;

                String resultStr = SerializeHelper.JsonSerializer<ResultInfo>(resultInfo);
                try
                {
                    resultCallback_tEvt?.Invoke(-1, resultStr);
                }
                catch (Exception)
                {
                    // The handler failed on its own failure too: dropped, so it can't end the process.
                }
            }
        }

        /// <summary>
        /// Packs pen points into 8-byte records and returns them as URL-safe Base64; it does not
        /// check that pen-down and pen-up records pair up.
        /// </summary>
        internal string getTrailsBase64(List<RecogPoint> _pointList)
        {
            // Grows by exactly 8 bytes for each kept point.
            List<byte> pointBytes = new List<byte>();

            int count;
            count = _pointList.Count;
            // A fresh point stands in as the one before the first, so only its default status
            // decides whether the first point counts as a pen-up.
            RecogPoint last = new RecogPoint();
            for (int i = 0; i < count; i++)
            {
                RecogPoint p = _pointList[i];
                // A new zeroed buffer each round, so the pen-up record has no data left over from
                // the previous point.
                byte[] bData = new byte[8];

                bool needAdd = true;
                // A pen lift is a change from 0x11 to 0x10 or 0x00. For statuses 0x11, 0x11, 0x10,
                // 0x10 the output is two point records and one lift record, and the second 0x10 is
                // dropped.
                if (last.bPenStatus == 0x11 && (p.bPenStatus == 0x10 || p.bPenStatus == 0x00))
                {
                    for (int j = 0; j < bData.Length; j++)
                    {
                        if (j == 0)
                        {
                            // A lift record is 0x02 followed by seven zero bytes.
                            bData[j] = 0x02;
                        }
                        else
                        {
                            bData[j] = 0x00;
                        }
                    }
                }
                else if (p.bPenStatus == 0x11)
                {
                    // Layout: 0x02, status, then x, y and pressure as 16-bit little-endian values;
                    // x = 300 (0x012C) is written as 0x2C, 0x01.
                    bData[0] = 0x02;
                    bData[1] = (byte)(p.bPenStatus & 0xff);

                    bData[2] = (byte)(p.bx & 0xff);
                    bData[3] = (byte)(p.bx >> 8);
                    bData[4] = (byte)(p.by & 0xff);
                    bData[5] = (byte)(p.by >> 8);
                    bData[6] = (byte)(p.bPress & 0xff);
                    bData[7] = (byte)(p.bPress >> 8);
                }
                else
                {
                    // Other statuses are skipped, but the point still becomes last, so it can
                    // block the next lift record.
                    needAdd = false;
                }

                // Updated for skipped points too, so each comparison is always against the point
                // just before, kept or not.
                last = p;
                if (needAdd)
                {
                    // Records are appended in input order; the encoder does not sort or
                    // deduplicate.
                    pointBytes.AddRange(bData);
                }
            }


            // No length header is added; the decoder has to split the bytes into 8-byte records.
            return enBase64URLSafe(pointBytes.ToArray());
        }

        /// <summary>
        /// Null input gives null rather than an empty string.
        /// </summary>
        public static String enBase64URLSafe(byte[] value)
        {
            if (value == null)
            {
                return null;
            }
            // Only "+" and "/" are swapped for "-" and "_"; the "=" padding stays.
            return Convert.ToBase64String(value).Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Left-pads org by prepending a until it is at least len long; a string longer than len
        /// comes back unchanged.
        /// </summary>
        private String addStr(String org, int len, String a)
        {
            // A string exactly len long also passes, but disLen is then zero and nothing is added.
            if (org.Length <= len)
            {
                int disLen = len - org.Length;
                for (int i = 0; i < disLen; i++)
                {
                    // Each round adds all of a, so a multi-character pad overshoots: addStr("7",
                    // 3, "ab") gives "abab7", while addStr("7", 3, "0") gives "007".
                    org = a + org;
                }
            }
            return org;
        }

    }
}
