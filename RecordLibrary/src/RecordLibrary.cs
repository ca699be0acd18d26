/*
 * Declares an internal per-point record of floats and a UInt32 time, plus the RecogType choice.
 */
using System;
using System.Net.Sockets;
using WebSocketSharp;
using RecordLibrary;
using System.Web;
using System.Net.Cache;
using System.IO.Compression;

namespace RecordLibrary
{
    internal struct single_pen_info
    {
        public float x;
        public float y;
        public float w;
        public UInt32 time;
        public float speed;
    }

    /// <summary>
    /// The values are implicit (0, 1, 2), so inserting a member renumbers every member after it.
    /// </summary>
    public enum RecogType
    {
        TEXT,
        MATH,
        OPERATION
    }
}
