namespace SyneZo.Agreement.Models;

/// <summary>
/// 传感器类型
/// </summary>
public enum SensorTypes
{
    /// <summary>
    /// 温感
    /// </summary>
    Temperature = 0,

    /// <summary>
    /// 烟感
    /// </summary>
    Smoke = 1,

    /// <summary>
    /// 酒感
    /// </summary>
    Alcohol = 2,

    /// <summary>
    /// 一氧化碳
    /// </summary>
    CO = 3,

    /// <summary>
    /// 氢气
    /// </summary>
    Hydrogen = 4,

    /// <summary>
    /// 气压
    /// </summary>
    AirPressure = 5
}
