/*
 * Reports classroom analytics events through ZhugeUtil. Where a method sends properties, it passes
 * keys and values as two parallel arrays, so both must keep the same length and order. Enum values
 * are sent by their member names.
 */
using FendaRio.Protocol;

namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 课堂统计
    /// </summary>
    public class ZGCourse
    {
        /// <summary>
        /// ToString on these members yields their Chinese names, which become the reported values,
        /// so renaming a member changes the data sent.
        /// </summary>
        public enum kStatus
        {
            成功,
            失败
        }

        public enum kRewardType
        {
            学生名单,
            抽选,
            抢答,
            习题
        }

        public enum kNCStatus
        {
            开启,
            关闭
        }

        public void EventEndClass(Scene scene, kStatus status, int duration)
        {
            ZhugeUtil.instance.trackEvent("下课", new[] { "场景", "状态", "时长" }, new[] { scene.ToString(), status.ToString(), duration.ToString() });
        }

        public void EventTempClass(string title)
        {
            ZhugeUtil.instance.trackEvent("课堂练习", new[] { "类型" }, new[] { title });
        }

        public void EventPersonalReward(kRewardType type)
        {
            ZhugeUtil.instance.trackEvent("个人奖励", new[] { "来源" }, new[] { type.ToString() });
        }

        public void EventAllReward(kRewardType type)
        {
            ZhugeUtil.instance.trackEvent("全班奖励", new[] { "来源" }, new[] { type.ToString() });
        }

        public void EventNetControl(kNCStatus status)
        {
            ZhugeUtil.instance.trackEvent("网络管控", new[] { "状态" }, new[] { status.ToString() });
        }

        public void EventPen()
        {
            // Sent with no properties at all.
            ZhugeUtil.instance.trackEvent("使用画笔");
        }
    }
}
