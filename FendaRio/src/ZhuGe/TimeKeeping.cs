/*
 * A singleton that records a start stamp for each event name and later reports the time elapsed
 * since then as a formatted string. Calling setTimeKeepEvent again with the same name replaces the
 * start stamp.
 */
using System;
using System.Collections.Generic;
using FendaRio.Common;

namespace FendaRio.ZhuGe
{
    internal class TimeKeeping
    {
        static readonly TimeKeeping mInstance;
        static TimeKeeping() => mInstance = new TimeKeeping();
        Dictionary<string, UInt32> evnetTime = new Dictionary<string, UInt32>();

        private TimeKeeping() { }

        public static TimeKeeping instance { get { return mInstance; } }

        public void setTimeKeepEvent(string eventName)
        {
            if(eventName != null)
            {
                evnetTime[eventName] = Tool.GetTimeStamp();
            }
        }

        public string getDuringTime(string eventName)
        {
            int during = 0;
            if (eventName != null && evnetTime.ContainsKey(eventName))
            {
                // If the current stamp is below the stored one, the cast gives a negative value
                // and an error string is returned instead of a formatted time. An unknown or null
                // name formats 0.
                during = (int)(Tool.GetTimeStamp() - evnetTime[eventName]);
                if(during < 0)
                {
                    return "time error:" + during.ToString();
                }
            }
            return FendaRio.Common.Tool.ParseSecondToHourTimeString(during);
        }
    }
}
