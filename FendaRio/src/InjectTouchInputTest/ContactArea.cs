using System.Runtime.InteropServices;

namespace InjectTouchInputTest
{
    /// <summary>
    /// Explicit offsets give a 16-byte block of four ints: left at 0, top at 4, right at 8, bottom
    /// at 12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ContactArea
    {
        /// <summary>
        /// The left, in pixels, of the touch area surrounding the touch point.
        /// </summary>
        [FieldOffset(0)]
        public int left;
        /// <summary>
        /// The top, in pixels, of the touch area surrounding the touch point.
        /// </summary>
        [FieldOffset(4)]
        public int top;
        /// <summary>
        /// The right, in pixels, of the touch area surrounding the touch point.
        /// </summary>
        [FieldOffset(8)]
        public int right;
        /// <summary>
        /// The bottom, in pixels, of the touch area surrounding the touch point.
        /// </summary>
        [FieldOffset(12)]
        public int bottom;
    }
}
