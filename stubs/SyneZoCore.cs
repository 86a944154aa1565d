// Stand-in for the SyneZo.Core library, which no package registry serves. It holds only the
// members this project calls: the response base class and the log interfaces.

namespace SyneZo.Core.Models
{
    /// <summary>
    /// The outcome of an operation: a message, and the exception when it failed.
    /// </summary>
    public class BaseResponse
    {
        public BaseResponse(string msg)
        {
            Message = msg;
        }

        public BaseResponse(Exception ex, string msg)
        {
            Exception = ex;
            Message = msg;
        }

        public bool IsSuccess => Exception == null;

        public string Message { get; }

        public Exception Exception { get; }
    }
}

namespace SyneZo.Core.Interfaces
{
    public interface ILog
    {
        void Info(string msg);

        void Warn(string msg);

        void Error(string msg, Exception ex = null);
    }

    public interface ICanLog : ILog
    {
        void CanInfo(string msg);

        void CanError(string msg, Exception ex = null);
    }
}
