using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

/// <summary>
/// 监控报文验证
/// </summary>
public interface IMonitoringMsgVerify
{
    /// <summary>
    /// 校验报文类型
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanFrame> request);
}
