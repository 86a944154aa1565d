namespace SyneZo.Agreement.Enums;

/// <summary>
/// Values rise from Debug at 0, so by number Success ranks above Warn and below Error.
/// </summary>
public enum LogLevel
{
    /// <summary>调试</summary>
    Debug = 0,

    /// <summary>常规信息</summary>
    Info,

    /// <summary>警告</summary>
    Warn,

    /// <summary>成功</summary>
    Success,

    /// <summary>错误</summary>
    Error,

    /// <summary>严重错误</summary>
    Fatal
}
