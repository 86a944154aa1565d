/*
 * Classifies a received CAN frame by message type, returning a VerifiedMsgInfo inside an
 * AgreementResponse.
 */
using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

public interface IMonitoringCanAgreementVerify
{
    #region 数据报文类型验证

    AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanFrame> request);

    #endregion 数据报文类型验证
}
