namespace SyneZo.Agreement.Models;

/// <summary>
/// 自动编码结果
/// </summary>
public class AutoEncodingResult
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public bool Result { get; set; }

    /// <summary>
    /// 编码个数
    /// </summary>
    public byte Count { get; set; }

    /// <summary>
    /// 起始编号
    /// </summary>
    public byte StartIndex { get; set; }

    /// <summary>
    /// 结束编号
    /// </summary>
    public byte EndIndex { get; set; }

    /// <summary>
    /// 编码成功个数
    /// </summary>
    public byte SuccessCount { get; set; }
}
