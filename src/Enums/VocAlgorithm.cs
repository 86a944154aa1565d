namespace SyneZo.Agreement.Enums;

/// <summary>
/// Voc算法
/// </summary>
public enum VocAlgorithm
{
    /// <summary>
    /// 默认算法1
    /// </summary>
    One,
    /// <summary>
    /// 算法2
    /// </summary>
    Two,
}
