using System.Collections.Generic;
using System.Linq;
using FendaRio.Common;
using FendaRio.PaperPen;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>
    /// The handwriting replay (MaxReplayControl's steps) from a point string as the server returns it.
    /// The compare window's 2/3/4 layout choice (HandwriteCompareWindow.CreateHandwrite) sizes WPF grids
    /// only, so it is not reachable here.
    /// </summary>
    public class ReplayCompareTests
    {
        private static string P(int i, int s, int x)
        {
            return "{\"bIndex\":" + i + ",\"bPenStatus\":" + s + ",\"bx\":" + x + ",\"by\":" + x + ",\"bPress\":300}";
        }

        [Fact]
        public void ReplayStepsThroughTheLastStepStrokeByStroke()
        {
            // Two steps; the last is the finished answer: a stray pen-up, a stroke ended by its pen-up,
            // then a stroke still down when the data ends.
            string points = "[[" + P(1, 17, 10) + "," + P(2, 16, 11) + "],[" + P(0, 0, 9) + "," + P(1, 17, 10) + "," + P(2, 17, 11) + ","
                + P(3, 16, 12) + "," + P(4, 0, 13) + "," + P(5, 17, 20) + "," + P(6, 17, 21) + "]]";

            List<List<RobotPoint>> strokes = ReplayStep.GetStrokes(Tool.ConvertStringToRobotPoint(ref points));

            Assert.Equal(new[] { "10,11,12", "20,21" }, strokes.Select(s => string.Join(",", s.Select(p => p.bx))));
            Assert.Equal(16, strokes[0].Last().bPenStatus);
        }

        [Fact]
        public void NoStepsGiveNothingToReplay()
        {
            string points = "[]";
            Assert.Empty(ReplayStep.GetStrokes(Tool.ConvertStringToRobotPoint(ref points)));
        }
    }
}
