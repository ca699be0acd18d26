namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 主界面统计
    /// </summary>
    public class ZGMainView
    {
    }
}
