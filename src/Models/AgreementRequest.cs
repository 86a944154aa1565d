namespace SyneZo.Agreement.Models;

/// <summary>
/// 协议请求
/// </summary>
public class AgreementRequest<T>
{
    /// <summary>
    /// 请求数据
    /// </summary>
    public T RequestData { get; set; }
}
