/*
 * Holds the shared plumbing for CAN firmware loaders: a logger, a channel, and two callbacks the
 * caller sets for log text and progress. It also provides helpers that subclasses combine into
 * command-and-wait steps. A subclass sends a frame with SendCanMsg, then polls a flag through
 * CheckWriteStatus while its ProcessCanMessage override sets that flag from received frames.
 * CheckCts is called between steps so that cancellation surfaces as OperationCanceledException.
 */
using CanLink.Core;
using System;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SyneZo.Core.Interfaces;
using SyneZo.Core.Models;

namespace SyneZo.Agreement.Agreements
{
    [Obsolete("该类已过时，请使用新的 Bootloader 类库")]
    public abstract class CanBootloaderBase : ICanBootloader
    {
        protected uint _channel = 0;
        protected readonly ICanLog _log;
        protected ICanChannel _canService;
        protected Action<string, LogLevel> _logEvent;
        protected Action<uint, double> _progressEvent;

        public CanBootloaderBase(ICanLog log, ICanChannel canService)
        {
            _log = log;
            _canService = canService;
        }

        public Action<string, LogLevel> LogEvent
        {
            get => _logEvent;
            set => _logEvent = value;
        }

        public Action<uint, double> ProgressEvent
        {
            get => _progressEvent;
            set => _progressEvent = value;
        }

        public abstract Task<BaseResponse> CanBootloader(BootloaderConfigModel config, CancellationToken cts = default);

        public abstract Task ProcessCanMessage(CanFrame message);

        protected void LogMsg(string msg, LogLevel logLevel = LogLevel.Info)
        {
            // The channel is shown one-based, so the default 0 appears as CAN_1; nothing is logged
            // when no LogEvent handler is set.
            LogEvent?.Invoke($"CAN_{_channel + 1}: {msg}", logLevel);
        }

        /// <summary>
        /// Send failures are logged and reported as false rather than thrown, so each caller
        /// decides whether a failed send aborts its step.
        /// </summary>
        protected async Task<bool> SendCanMsg(CanFrame msg)
        {
            try
            {
                await _canService.SendAsync(msg);
                _log?.CanInfo($"CAN{_channel + 1} 发送成功 ID: {msg.Id:X} 报文: {Helpers.CanMsgConvert.ByteArrayToHexString(msg.Data.Span, (int)msg.DataLength)}");
                return true;
            }
            catch (Exception ex)
            {
                _log?.CanError($"CAN{_channel + 1} 发送异常", ex);
                _log?.CanError($"CAN{_channel + 1} 发送异常 ID: {msg.Id:X} 报文: {Helpers.CanMsgConvert.ByteArrayToHexString(msg.Data.Span, (int)msg.DataLength)}");
                return false;
            }
        }

        /// <summary>
        /// 判断状态
        /// </summary>
        /// <param name="getWriteStatusFunc"></param>
        /// <param name="cts"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        /// <exception cref="OperationCanceledException"></exception>
        protected async Task<bool> CheckWriteStatus(Func<bool> getWriteStatusFunc, CancellationToken cts, int timeout = 100)
        {
            var timeoutCount = 0;
            // The limit counts polling rounds, not milliseconds: each round checks the flag once
            // and then waits on Task.Delay(1), whose real length depends on the timer, so 100
            // rounds can take longer than 100 ms.
            while (timeoutCount < timeout)
            {
                CheckCts(cts);
                if (getWriteStatusFunc.Invoke())
                {
                    return true;
                }
                // A cancelled delay throws TaskCanceledException, a subclass of
                // OperationCanceledException, so it ends the same way as CheckCts.
                await Task.Delay(1, cts);
                timeoutCount++;
            }
            return false;
        }

        protected void CheckCts(CancellationToken cts)
        {
            if (cts.IsCancellationRequested)
            {
                throw new OperationCanceledException("操作已被取消");
            }
        }
    }
}
