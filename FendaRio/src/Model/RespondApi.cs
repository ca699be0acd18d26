namespace FendaRio.Model.RespondApi
{
    /// <summary>
    /// 地区、学校接口的错误返回，与Protocol.NormalError相同
    /// </summary>
    public class NormalError : FendaRio.Protocol.NormalError
    {
    }
}

namespace FendaRio.Model.RequestApi
{
}
