namespace SyneZo.Agreement.Interfaces;

/// <summary>
/// 监控协议：报文创建、解析与类型验证
/// </summary>
public interface IMonitoringCanAgreement : IMonitoringCanAgreementCreate, IMonitoringCanAgreementParse, IMonitoringCanAgreementVerify
{
}
