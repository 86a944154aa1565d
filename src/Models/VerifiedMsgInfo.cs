using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Models;

/// <summary>
/// 报文类型验证结果
/// </summary>
public class VerifiedMsgInfo : BaseDeviceModel
{
    /// <summary>
    /// 报文类型
    /// </summary>
    public CanMsgType Type { get; set; }
}
