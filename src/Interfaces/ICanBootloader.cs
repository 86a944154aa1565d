/*
 * Contract for a CAN bootloader: received frames are handed to ProcessCanMessage while
 * CanBootloader runs an upgrade from a config, reporting through two settable callbacks.
 */
using CanLink.Core;
using System;
using System.Threading;
using System.Threading.Tasks;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Models;
using SyneZo.Core.Models;

namespace SyneZo.Agreement.Interfaces
{
    /// <summary>
    /// CAN总线引导加载程序接口
    /// </summary>
    public interface ICanBootloader
    {
        /// <summary>
        /// Called with a message text and its level, both chosen by the implementation.
        /// </summary>
        public Action<string, LogLevel> LogEvent { get; set; }

        public Action<uint, double> ProgressEvent { get; set; }

        /// <summary>
        /// 接收CanBus报文到内部队列
        /// </summary>
        Task ProcessCanMessage(CanFrame message);
        /// <summary>
        /// 执行文件升级
        /// </summary>
        Task<BaseResponse> CanBootloader(BootloaderConfigModel config, CancellationToken cts = default);
    }
}
