namespace SyneZo.Agreement.Models;

/// <summary>
/// 编码结果
/// </summary>
public class EncodingResult : ResultDeviceModel
{
}
