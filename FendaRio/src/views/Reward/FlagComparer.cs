/*
 * Orders students for the reward list. Students with more awards come first. Ties are broken by
 * the first ASCII byte of index, ascending, and then by uid, ascending.
 */
using FendaRio.Protocol;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace FendaRio.views.Reward {
    public class FlagComparer : IComparer<studentInfo> {
        public int Compare(studentInfo x, studentInfo y) {
            // If either side is null, the pair is reported as equal.
            if (x == null || y == null)
                return 0;
            // Taking y minus x sorts in descending order: with x awarded 5 and y awarded 3, the
            // result is -2, so x sorts first.
            if ((y.awarded - x.awarded) != 0)
                return y.awarded - x.awarded;
            else {
                // Only the first character counts, and ASCII encoding turns any non-ASCII
                // character into '?' (63).
                byte[] indexBytes = ASCIIEncoding.ASCII.GetBytes(x.index);
                int xIndexByte = indexBytes[0];
                indexBytes = ASCIIEncoding.ASCII.GetBytes(y.index);
                int yIndexByte = indexBytes[0];
                if ((xIndexByte - yIndexByte) != 0)
                    return xIndexByte - yIndexByte;
                else
                    return x.uid - y.uid;
            }
        }
    }
}
