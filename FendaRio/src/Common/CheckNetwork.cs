/*
 * Pings three hosts in turn on a System.Timers.Timer and, once three results are stored, reports
 * their combined status and mean delay through StatusCallback. The constructor already enables the
 * timer, so probing begins without calling Start. Elapsed runs on a thread-pool thread, and the
 * callback is raised on that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace FendaRio.Common
{
    public class CheckNetwork
    {
        /// <summary>
        /// status is the sum of per-probe codes, 0 for a reply and -1 for none, so 0 means all
        /// three hosts answered and -3 means none did.
        /// </summary>
        public delegate void Callback(int status , long delay);
        public Callback StatusCallback { get; set; }
        Timer clock = new Timer();

        string[] arrURI = new string[] { "https://www.baidu.com", "https://www.chinatelecom.com.cn/", "https://www.qq.com" };
        List<Uri> uris = new List<Uri>(3);
        int nCurrentIndex = 0;
        Stack<pack_status> stack = new Stack<pack_status>(3);

        struct pack_status
        {
            public int m_status;
            public long m_delay;
            public pack_status(int status, long delay)
            {
                m_status = status;
                m_delay = delay;
            }
        }

        public CheckNetwork()
        {
            InitCheckTimer();
            foreach (var item in arrURI)
            {
                uris.Add(new Uri(item));
            }            
        }

        public void Start()
        {
            clock.Start();
        }
        public void Stop()
        {
            clock.Stop();
        }

        private void InitCheckTimer()
        {
            clock.Enabled = true;
            // Integer division: 5000 / 3 gives 1666 ms, so one round over three hosts takes about
            // five seconds.
            clock.Interval = (double)(5000 / arrURI.Count());
            clock.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);
        }

        private void timersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Pre-increment means the first tick probes index 1, then 2, then 0.
            nCurrentIndex = (++nCurrentIndex) % arrURI.Count();
            long delay = ToolNetwork.CheckNetworkReachable(uris[nCurrentIndex].Host);
            int status = delay > 0 ? 0 : -1;

            if (stack.Count != uris.Count)
            {
                stack.Push(new pack_status(status, delay));
            }
            else
            {
                status = 0;
                delay = 0;
                if (StatusCallback != null)
                {
                    int nCount = stack.Count;
                    while (stack.Count > 0)
                    {
                        pack_status pack_one = stack.Pop();
                        status += pack_one.m_status;
                        delay += pack_one.m_delay;
                    }
                    delay = delay / nCount;

                    StatusCallback(status, delay);
                }
            }           
        }
    }
}
