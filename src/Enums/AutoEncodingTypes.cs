namespace SyneZo.Agreement.Enums;

/// <summary>
/// 自动编码类型
/// </summary>
public enum AutoEncodingTypes
{
    /// <summary>
    /// 未知类型
    /// </summary>
    None,
    /// <summary>
    /// 分压式
    /// </summary>
    VoltageDivider,
    /// <summary>
    /// 光耦隔离式
    /// </summary>
    Optocoupler,
}
