/*
 * Uploads handwriting points to a cloud notes service. CreateNote posts a signed request on a new
 * thread and keeps the block key from the reply; AppendNote then groups pen points into strokes,
 * encodes them and posts them to that block on another thread. Each request signs sorted key=value
 * pairs with an HMAC of the user secret and sends a JSON body with the same values. Replies or
 * exception messages go to a callback that prints them. Appending does nothing until a create
 * reply has set block_key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RecordLibrary
{
    class RbtCloud
    {
        /// <summary>
        /// Receives the raw reply text, or an exception message when a request fails.
        /// </summary>
        public delegate void CloudCallBack(string result);

        public string userId;
        public string userSecret;
        public string source;
        /// <summary>
        /// Written by the create thread from its reply and read by the append thread; every trail
        /// object carries it.
        /// </summary>
        string block_key;

        /// <summary>
        /// Static, so every instance posts to the same root; each endpoint path is appended to it.
        /// </summary>
        internal static string host_url = "https://trails.robotpen.cn/";

        string deviceType = "34";
        string direct = "0";

        CloudCallBack onCloudCallback;
        public RbtCloud(string uId, string uSecrect, string uSource)
        {
            userId = uId;
            userSecret = uSecrect;
            source = uSource;

            // The default and only callback writes each result to the console.
            onCloudCallback = onResult;
        }

        public void CreateNote()
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source))
            {
                return;
            }
            System.Threading.Thread thread = new System.Threading.Thread(requestCreateNote);
            // The callback goes in as the thread's object argument, and requestCreateNote casts it
            // back.
            thread.Start(onCloudCallback);
        }

        public void AppendNote(List<RecogPoint> data)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userSecret) || string.IsNullOrEmpty(source) || string.IsNullOrEmpty(block_key))
            {
                return;
            }
            // An empty list sends no request.
            if (data.Count == 0)
            {
                return;
            }
            // The points go to the thread with it, so a next call cannot swap them before it reads them.
            System.Threading.Thread thread = new System.Threading.Thread(() => requestAppendNote(onCloudCallback, data));
            thread.Start();
        }

        public void requestCreateNote(object callObj)
        {
            var paramsList = new List<string>();
            DateTime dt = new DateTime(1970, 1, 1);
            TimeSpan toNow = DateTime.UtcNow.Subtract(dt);
            // Unix seconds from UTC, rounded by Convert.ToInt32. The same value goes into the
            // signature, the body and the title.
            int timestamp = Convert.ToInt32(toNow.TotalSeconds);
            paramsList.Add(string.Format("user_id={0}", userId));
            paramsList.Add(string.Format("e={0}", timestamp));
            paramsList.Add(string.Format("device_type={0}", deviceType));
            paramsList.Add(string.Format("direct={0}", direct));
            paramsList.Add(string.Format("source={0}", source));
            paramsList.Add(string.Format("title={0}", timestamp.ToString()));
            // Whole "key=value" strings are sorted, so the order is device_type, direct, e,
            // source, title, user_id ("dev" sorts before "dir"). The server rebuilds this string,
            // so names and values must match the body.
            paramsList = paramsList.OrderBy(p => p).ToList();
            string queryString = string.Join("&", paramsList.ToArray());

            queryString = MyMethods.UrlEncode(queryString, Encoding.UTF8);
            string apiString = MyMethods.UrlEncode(host_url + "notes/create", Encoding.UTF8);
            string method = "POST";
            string body = "";
            string basestr = string.Format("{0}&{1}&{2}", method, apiString, queryString);
            // The body part is empty, so for secret "abc" the HMAC key is "abc&".
            string secretKey = string.Format("{0}&{1}", userSecret, body);
            string oauth_signature = MyMethods.ToBase64hmac(basestr, secretKey);


            // Assigned field by field without new, which the compiler allows only for a struct.
            PostCreate postData;
            postData.user_id = userId;
            postData.e = timestamp.ToString();
            postData.device_type = deviceType;
            postData.direct = direct;
            postData.source = source;
            postData.title = timestamp.ToString();

            string postJsonString = SerializeHelper.JsonSerializer(postData);

            // This runs on its own thread, where an exception would end the process: a failed request
            // or an unreadable reply goes to the callback instead, and no block key is set.
            try
            {
                // The signature travels separately from the JSON body, so every body value must
                // equal its signed pair.
                string result = MyMethods.HttpPostData(host_url + "notes/create", oauth_signature, postJsonString);
                CreateNoteInfo createInfo = SerializeHelper.JsonDeserialize<CreateNoteInfo>(result);
                CreateDataInfo dataInfo = createInfo.data;
                List<BlockInfo> blockInfoList = dataInfo.blocks;
                // An error reply has no data, so no blocks.
                if (blockInfoList == null || blockInfoList.Count == 0)
                {
                    return;
                }
                // With several blocks, the key of the last one stays.
                foreach (BlockInfo blockInfo in blockInfoList)
                {
                    block_key = blockInfo.block_key;
                }
                CloudCallBack callBack = callObj as CloudCallBack;
                // The callback runs only when the reply lists at least one block; an empty block
                // list returns silently.
                callBack(result);
            }
            catch (Exception ex)
            {
                (callObj as CloudCallBack)(ex.Message);
            }
        }

        public void requestAppendNote(object callObj, List<RecogPoint> pointList)
        {
            // The trails value is built first, because the same base64 text is both signed and
            // sent.
            string trails = getTrailsJson(pointList);

            DateTime dt = new DateTime(1970, 1, 1);
            TimeSpan toNow = DateTime.UtcNow.Subtract(dt);
            int timestamp = Convert.ToInt32(toNow.TotalSeconds);

            var paramsList = new List<string>();
            paramsList.Add(string.Format("user_id={0}", userId));
            paramsList.Add(string.Format("e={0}", timestamp));
            paramsList.Add(string.Format("trails={0}", trails));
            paramsList.Add(string.Format("source={0}", source));
            // block_key is read from the shared field, so it is whatever the latest create reply
            // stored.
            paramsList.Add(string.Format("block_key={0}", block_key));
            paramsList = paramsList.OrderBy(p => p).ToList();
            string queryString = string.Join("&", paramsList.ToArray());
            queryString = MyMethods.UrlEncode(queryString, Encoding.UTF8);

            string apiString = MyMethods.UrlEncode(host_url + "trails/create_items", Encoding.UTF8);
            string method = "POST";
            string body = "";
            string basestr = string.Format("{0}&{1}&{2}", method, apiString, queryString);
            string secretKey = string.Format("{0}&{1}", userSecret, body);
            string oauth_signature = MyMethods.ToBase64hmac(basestr, secretKey);

            PostAppend postData;
            postData.user_id = userId;
            postData.e = timestamp.ToString();
            postData.block_key = block_key;
            postData.trails = trails;
            postData.source = source;

            string postJsonString = SerializeHelper.JsonSerializer(postData);
            // On its own thread too: a failed request goes to the callback.
            try
            {
                string result = MyMethods.HttpPostData(host_url + "trails/create_items", oauth_signature, postJsonString);
                CloudCallBack callBack = callObj as CloudCallBack;
                callBack(result);
            }
            catch (Exception ex)
            {
                (callObj as CloudCallBack)(ex.Message);
            }
        }

        private void onResult(string result)
        {
            Console.WriteLine(result);
        }

        /// <summary>
        /// 把点列表转成请求的数据格式
        /// </summary>
        /// <param name="pointList"></param>
        /// <returns></returns>
        private string getTrailsJson(List<RecogPoint> pointList)
        {
            string trails = "";
            List<List<single_pen_info>> pointLists = new List<List<single_pen_info>>();
            List<single_pen_info> sPointList = new List<single_pen_info>();
            for (int n = 0; n < pointList.Count; n++)
            {
                RecogPoint point = pointList[n];
                // A point object is built for every input point, but only pen-down points are
                // kept.
                single_pen_info p = new single_pen_info();
                p.w = 1;
                p.speed = 1;
                p.time = 0;
                // Status 16 or 0 closes the current stroke, and that point itself is not stored.
                // Every other status adds the point's coordinates to the open stroke.
                if (point.bPenStatus == 16 || point.bPenStatus == 0)
                {
                    if (sPointList.Count > 0)
                    {
                        // A copy is stored because sPointList is cleared and reused. Storing it
                        // directly would leave every saved stroke pointing at the same emptied
                        // list.
                        List<single_pen_info> tmpPointList = new List<single_pen_info>();
                        sPointList.ForEach(a => tmpPointList.Add(a));
                        pointLists.Add(tmpPointList);
                        sPointList.Clear();
                    }
                }
                else
                {
                    p.x = (float)point.bx;
                    p.y = (float)point.by;
                    sPointList.Add(p);
                }
            }
            // The last stroke goes too when no pen-up point closes it.
            if (sPointList.Count > 0)
            {
                // The final list is not reused, so it is stored without copying.
                pointLists.Add(sPointList);
            }

            for (int m = 0; m < pointLists.Count; m++)
            {
                List<single_pen_info> cPointList = pointLists[m];
                string data = getTrailsBase64(cPointList);
                // Each stroke becomes one object with the block key, fixed type, color and ext
                // values, and its base64 point data.
                string json = "{\"block\":\"" + block_key +
                                    "\",\"type\":0,\"color\":-16777216,\"ext\":\"\",\"data\":\"" + data + "\"}";
                // Commas go only between objects, so two strokes give "{...},{...}" before the
                // brackets are added.
                if (m != pointLists.Count - 1)
                {
                    json += ",";
                }
                trails += json;
            }

            // With no strokes the text stays empty and the base64 result is an empty string.
            if (trails != "")
            {
                trails = "[" + trails + "]";
            }

            //Base64编码
            byte[] bs = Encoding.Default.GetBytes(trails);
            // The bytes come from Encoding.Default, so they depend on the platform's default
            // encoding.
            trails = Convert.ToBase64String(bs);
            return trails;
        }


        private string getTrailsBase64(List<single_pen_info> pointList)
        {

            // Each point appends x, y, w, speed and time in that order, with BitConverter's
            // machine byte order. A float such as x takes 4 bytes.
            List<byte> _pointInfo = new List<byte>();
            for (int n = 0; n < pointList.Count; n++)
            {
                single_pen_info p = pointList[n];
                _pointInfo.AddRange(BitConverter.GetBytes(p.x));
                _pointInfo.AddRange(BitConverter.GetBytes(p.y));
                _pointInfo.AddRange(BitConverter.GetBytes(p.w));
                _pointInfo.AddRange(BitConverter.GetBytes(p.speed));
                _pointInfo.AddRange(BitConverter.GetBytes(p.time));
            }
            // The points are concatenated with no count or separator, so the reader must know the
            // record layout.
            return Convert.ToBase64String(_pointInfo.ToArray());
        }
    }
}
