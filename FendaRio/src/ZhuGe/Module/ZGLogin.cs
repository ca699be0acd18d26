namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 登录统计
    /// </summary>
    public class ZGLogin
    {
    }
}
