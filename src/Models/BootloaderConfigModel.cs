using CanLink.Core;

namespace SyneZo.Agreement.Models
{
    /// <summary>
    /// StopProgramCheckDelay is passed to Task.Delay, so it is in milliseconds. WriteDeviceNode
    /// goes through CreateSendId, which reads it as decimal digits. OverwriteMsg is sent unchanged.
    /// WriteBaudRate is applied only when both IsOverwrite and IsWriteStartToggle are set.
    /// </summary>
    [Obsolete("该类已过时，请使用新的 Bootloader 类库")]
    public class BootloaderConfigModel
    {
        /// <summary>
        /// 选择的固件文件路径
        /// </summary>
        public string SelFirmwareFilePath { get; set; }

        /// <summary>
        /// 是否为高速写入
        /// </summary>
        public bool IsHighSpeed { get; set; }

        /// <summary>
        /// 是否批量写入
        /// </summary>
        public bool IsBatchWrite { get; set; }

        /// <summary>
        /// 是否覆写
        /// </summary>
        public bool IsOverwrite { get; set; }

        /// <summary>
        /// 是否跳过切换软件校验
        /// </summary>
        public bool IsSkipCheckRun { get; set; }

        /// <summary>
        /// 覆写消息
        /// </summary>
        public CanFrame OverwriteMsg { get; set; }

        /// <summary>
        /// 写入设备节点地址
        /// </summary>
        public uint WriteDeviceNode { get; set; }

        /// <summary>
        /// 软件停止检查延迟
        /// </summary>
        public int StopProgramCheckDelay { get; set; } = 1000;

        /// <summary>
        /// 写入完成后是否发送停止软件运行命令
        /// </summary>
        public bool IsStopProgramCheck { get; set; }

        /// <summary>
        /// 切换开始写入波特率
        /// </summary>
        public bool IsWriteStartToggle { get; set; }

        /// <summary>
        /// 写入开始波特率
        /// </summary>
        public CanBaudRate WriteStartToggleBaudRate { get; set; }

        /// <summary>
        /// 切换写入结束波特率
        /// </summary>
        public bool IsWriteEndToggle { get; set; }

        /// <summary>
        /// 写入结束波特率
        /// </summary>
        public CanBaudRate WriteEndToggleBaudRate { get; set; }

        /// <summary>
        /// 写入波特率
        /// </summary>
        public CanBaudRate WriteBaudRate { get; set; }
    }
}
