/*
 * Reports exercise analytics events through ZhugeUtil: preview, publish, collect and review of
 * exercises, plus viewing and grading student answers. The exercise type is sent as its member
 * name and is paired with the answer ID by position in the key and value arrays.
 */
namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 习题统计
    /// </summary>
    public class ZGExercise
    {
        /// <summary>
        /// These member names are what reports contain, so renaming one changes recorded data.
        /// </summary>
        public enum kExerciseType
        {
            投票,
            答题卡,
            翼课习题,
            自定义选择,
            自定义填空,
            自定义简答
        }

        public void EventPreview(kExerciseType type)
        {
            ZhugeUtil.instance.trackEvent("预览习题", new[] { "类型" }, new[] { type.ToString() });
        }

        public void EventPublish(string ansId, kExerciseType type)
        {
            ZhugeUtil.instance.trackEvent("发布习题", new[] { "作答ID", "类型" }, new[] { ansId, type.ToString() });
        }

        public void EventPull(string ansId, kExerciseType type)
        {
            ZhugeUtil.instance.trackEvent("收取习题", new[] { "作答ID", "类型" }, new[] { ansId, type.ToString() });
        }

        public void EventCorrect(string ansId, kExerciseType type)
        {
            ZhugeUtil.instance.trackEvent("讲评习题", new[] { "作答ID", "类型" }, new[] { ansId, type.ToString() });
        }

        public void EventLookStudent()
        {
            ZhugeUtil.instance.trackEvent("查看学生作答");
        }

        public void EventJudgeStudent()
        {
            ZhugeUtil.instance.trackEvent("批改学生作答");
        }
    }
}
