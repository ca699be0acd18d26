/*
 * Reports three bare media events (web visit, courseware playback and audio playback) with no
 * properties attached.
 */
namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 媒体资源统计
    /// </summary>
    public class ZGMediaResource
    {
        public void EventAccessWeb()
        {
            ZhugeUtil.instance.trackEvent("访问网页");
        }

        public void EventPlayPPT()
        {
            ZhugeUtil.instance.trackEvent("播放课件");
        }

        public void EventPlayAudio()
        {
            ZhugeUtil.instance.trackEvent("播放音频");
        }
    }
}
