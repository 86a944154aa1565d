namespace SyneZo.Agreement.Enums;

/// <summary>
/// 编码类型
/// </summary>
public enum EncodingTypes
{
    /// <summary>
    /// 分压方式编码
    /// </summary>
    PartialPressure,
    /// <summary>
    /// 光耦隔离式编码
    /// </summary>
    Optocoupler,
}
