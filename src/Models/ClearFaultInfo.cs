namespace SyneZo.Agreement.Models;

/// <summary>
/// 清除故障结果
/// </summary>
public class ClearFaultInfo : ResultDeviceModel
{
}
