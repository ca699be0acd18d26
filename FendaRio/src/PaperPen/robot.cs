/*
 * Wraps one RbtCloud instance, copies the given pen points into its RecogPoint type and returns
 * its encoded string.
 */
using System.Collections.Generic;
using quarora;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 笔迹编码，与识别云上传笔迹用同一个编码（RbtCloud.getTrailsBase64）：只有落笔点和每笔结束的标记，
    /// 没有落笔点时为空串
    /// </summary>
    public class robot
    {
        private RbtCloud cloud = new RbtCloud();

        public string getTrailsBase64(List<RobotPoint> points)
        {
            List<RecogPoint> list = new List<RecogPoint>();
            // Fields are copied one by one because the encoder takes RecogPoint; point order is
            // kept.
            foreach (RobotPoint p in points)
                list.Add(new RecogPoint { bIndex = p.bIndex, bPenStatus = p.bPenStatus, bx = p.bx, by = p.by, bPress = p.bPress });
            return cloud.getTrailsBase64(list);
        }
    }
}
