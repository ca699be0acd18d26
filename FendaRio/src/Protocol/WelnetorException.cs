/*
 * An exception carrying a status and intend pair with its message, which the request classes catch
 * and forward to their callbacks.
 */
using System;

namespace FendaRio.Protocol
{
    public class WelnetorException : Exception
    {
        int status;
        int intend;
        string msessage;

        public int Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;
            }
        }

        public int Intend
        {
            get
            {
                return intend;
            }

            set
            {
                intend = value;
            }
        }

        /// <summary>
        /// This Message hides Exception.Message rather than overriding it. Both hold m after
        /// construction, but setting this one later leaves the base value unchanged when read
        /// through an Exception reference.
        /// </summary>
        public string Message
        {
            get
            {
                return msessage;
            }

            set
            {
                msessage = value;
            }
        }

        public WelnetorException(int s, int i, string m) : base(m)
        {
            Status = s;
            Intend = i;
            Message = m;
        }
    }
}
