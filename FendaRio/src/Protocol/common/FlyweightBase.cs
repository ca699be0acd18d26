/*
 * Keeps one shared RequestBase per key and limits how often each one may be handed out.
 * GetFlyweight creates the dictionary lazily and has the caller's callback add a missing entry. It
 * returns the entry only if its last hand-out is more than 1000 time units old, stamping the
 * current time. A timer handler removes entries whose stamp is more than 500 units old.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaRio.Common;

namespace FendaRio.Protocol.common
{
    /// <summary>
    /// 享元基类
    /// </summary>
    public class FlyweightBase
    {
        public delegate void Callback(Dictionary<string, RequestBase> request);

        static object locktag = new object();
        static System.Timers.Timer timer = new System.Timers.Timer();
        static Dictionary<string, RequestBase> mapRequest = null;

        /// <summary>
        /// 享元模式获取HTTP协议搬运请求
        /// </summary>
        /// <param name="key">请求key</param>
        /// <param name="callback">请求回调</param>
        /// <returns></returns>
        static public RequestBase GetFlyweight(string key, Callback callback)
        {
            if (mapRequest == null)
            {
                lock (locktag)
                {
                    if (mapRequest == null)
                    {
                        mapRequest = new Dictionary<string, RequestBase>();
                    }
                }
            }

            RequestBase value = null;
            mapRequest.TryGetValue(key, out value);

            if (value == null)
            {
                // The callback must store an entry under key, or mapRequest[key] throws
                // KeyNotFoundException.
                callback(mapRequest);
                value = mapRequest[key];
            }

            if (CheckRequestAvalible(ref value) == true)
                return mapRequest[key];
            else
                return null;
        }

        static bool CheckRequestAvalible(ref RequestBase value)
        {
            ulong nowTime = Tool.GetMilliSecondTimeStamp();
            // A fresh instance with stamp 0 passes on first use. With stamps of 5000 and then
            // 5600, the second call sees a gap of 600 and GetFlyweight returns null.
            if (nowTime - value.GetRequestStartTime() > 1000)
            {
                value.SetRequestStartTime(nowTime);
                return true;
            }
            else
            {
                string msg = value.GetType().ToString() + "操作太快！";
                logHelper.Warn(value.GetType(), msg);
                System.Console.WriteLine(msg);
                return false;
            }
        }
        static void InitTimer()
        {
            timer.Enabled = true;
            timer.Interval = 500;
            timer.Elapsed += CleanExpireKeys;
        }
        private static void CleanExpireKeys(object sender, System.Timers.ElapsedEventArgs e)
        {
            // ToList copies the entries first, so calling Remove inside the loop does not
            // invalidate the enumeration.
            foreach (KeyValuePair<string, RequestBase> item in mapRequest.ToList())
            {
                ulong nowTime = Tool.GetMilliSecondTimeStamp();
                ulong sub = nowTime - item.Value.GetRequestStartTime();
                // A removed key comes back through the callback on the next GetFlyweight, and the
                // new instance's own stamp then decides the throttle.
                if (sub > 500)
                {
                    mapRequest.Remove(item.Key);
                    System.Console.WriteLine(item.Key + "被清除");
                }
            }

        }
    }
}
