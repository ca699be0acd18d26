namespace InjectTouchInputTest
{
    /// <summary>
    /// Default sequential layout: two 32-bit ints, 8 bytes, X first.
    /// </summary>
    public struct TouchPoint
    {
        /// <summary>
        /// The horizontal position, in integer screen coordinates, of the touch point.
        /// </summary>
        public int X;
        /// <summary>
        /// The vertical position, in integer screen coordinates, of the touch point.
        /// </summary>
        public int Y;
    }
}
