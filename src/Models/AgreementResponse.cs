/*
 * Builds protocol results on BaseResponse, where IsSuccess is true exactly when no exception was
 * given; the generic form adds a read-only Data payload set only through its constructors.
 */
using SyneZo.Core.Models;

namespace SyneZo.Agreement.Models;

/// <summary>
/// 协议响应：没有异常即为成功
/// </summary>
public class AgreementResponse : BaseResponse
{
    public AgreementResponse(string msg = "") : base(msg)
    {
    }

    public AgreementResponse(Exception ex, string msg = "") : base(ex, msg)
    {
    }
}

/// <summary>
/// 带数据的协议响应
/// </summary>
public class AgreementResponse<T> : AgreementResponse
{
    public AgreementResponse(T data, string msg = "") : base(msg)
    {
        Data = data;
    }

    /// <summary>
    /// Data is left at its default, which is null for reference types, so callers must check
    /// IsSuccess before reading it.
    /// </summary>
    public AgreementResponse(Exception ex, string msg = "") : base(ex, msg)
    {
    }

    /// <summary>
    /// Holds data and an exception together, so Data can be set while IsSuccess is false.
    /// </summary>
    public AgreementResponse(T data, Exception ex, string msg) : base(ex, msg)
    {
        Data = data;
    }

    /// <summary>
    /// 响应数据
    /// </summary>
    public T Data { get; }
}
