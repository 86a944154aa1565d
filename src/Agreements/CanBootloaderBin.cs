/*
 * Writes a binary firmware image to a CAN node through a fixed sequence: an optional stop of
 * running software with baud switching, a node scan, entering write mode, an erase, a
 * block-by-block write with CRC, a switch to run mode and a final state check. Each step sends a
 * command frame, sets _writeType to the reply it expects, and polls the matching flag in
 * _writeTypeList. ProcessCanMessage, which must be fed the received frames, compares them against
 * _writeType and sets that flag. CanBootloader runs the whole sequence and turns failures into a
 * BaseResponse.
 */
using CanLink.Core;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Models;
using SyneZo.Core.Interfaces;
using SyneZo.Core.Models;

namespace SyneZo.Agreement.Agreements
{
    [Obsolete("该类已过时，请使用新的 Bootloader 类库")]
    public class CanBootloaderBin : CanBootloaderBase
    {
        /// <summary>
        /// Tells ProcessCanMessage which reply to look for; None makes it ignore all frames.
        /// </summary>
        private BinFileWriteTypes _writeType;
        /// <summary>
        /// There is one entry per enum value, so lookups by a defined value always match. Flags
        /// stay set until ResetStatus, except the two that WriteDataBlock clears for each block.
        /// </summary>
        private List<WriteTypeConfig> _writeTypeList = Enum.GetValues(typeof(BinFileWriteTypes)).Cast<BinFileWriteTypes>().Select(x => new WriteTypeConfig(x)).ToList();
        /// <summary>
        /// The image is cut into blocks of this size; each block plus its 2-byte CRC is sent in
        /// frames of FRAME_GROUP_SIZE bytes.
        /// </summary>
        private const int WRITE_BLOCK_SIZE = 256;
        private const int FRAME_GROUP_SIZE = 8;
        private const int SWITCH_WRITE_MODE_DELAY_MS = 300;
        /// <summary>
        /// Used both as a Task.Delay length in RunProgram and as the poll-round limit for most
        /// CheckWriteStatus waits.
        /// </summary>
        private const int SWITCH_RUN_MODE_DELAY_MS = 100;
        /// <summary>
        /// Scaled by file size in ExitWriteMode to lengthen the final wait.
        /// </summary>
        private const int TERMINATE_PROGRAM_DELAY_MS = 1000;

        public CanBootloaderBin(ICanLog log, ICanChannel canService)
            : base(log, canService)
        {

        }

        public CanBootloaderBin(ICanChannel canService)
            : base(null, canService)
        {
        }

        private class WriteTypeConfig
        {
            public WriteTypeConfig(BinFileWriteTypes writeType)
            {
                WriteType = writeType;
            }

            public BinFileWriteTypes WriteType { get; set; }
            public bool IsExecute { get; set; }
        }

        private bool GetWriteStatus(BinFileWriteTypes type)
        {
            return _writeTypeList.First(x => x.WriteType == type).IsExecute;
        }

        private void SetWriteStatus(BinFileWriteTypes type, bool status)
        {
            _writeTypeList.First(x => x.WriteType == type).IsExecute = status;
        }

        /// <summary>
        /// Called at the start of each CanBootloader run so that flags left from an earlier run
        /// cannot satisfy new waits.
        /// </summary>
        public void ResetStatus()
        {
            _writeTypeList.ForEach(config =>
            {
                config.IsExecute = false;
            });
        }

        /// <summary>
        /// 扫描节点
        /// </summary>
        /// <param name="nodeAddr">目标节点地址</param>
        /// <param name="cts">取消通知</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task ScanNode(uint nodeAddr, CancellationToken cts)
        {
            // _writeType is set before sending so that a fast reply is not dropped.
            _writeType = BinFileWriteTypes.NodeScan;
            // Uses command code 0x03 with one zero byte; the same query frame is reused in
            // EnterWriteMode and ExitWriteMode.
            var Msg = CanFrame.Create(CreateSendId(nodeAddr, 0x03), new byte[1], true);
            if (!await SendCanMsg(Msg))
            {
                throw new Exception("节点扫描命令发送异常");
            }

            // Succeeds once ProcessCanMessage sees an 8-byte reply whose ID ends in 8.
            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
            {
                throw new Exception($"未发现节点: {nodeAddr}");
            }
        }

        /// <summary>
        /// 进入写入模式
        /// </summary>
        public async Task EnterWriteMode(uint nodeAddr, CancellationToken cts)
        {
            _writeType = BinFileWriteTypes.DataWriteOpen;
            // The send result is ignored, so a lost frame only shows up as the later wait timing
            // out.
            var enterMsg = CanFrame.Create(CreateSendId(nodeAddr, 0x05), new byte[] { 0x55, 0x55, 0x55, 0x55 }, true);
            _ = await SendCanMsg(enterMsg);
            await Task.Delay(SWITCH_WRITE_MODE_DELAY_MS, cts);

            // After the pause a scan query is sent; its reply counts only if bytes 4 to 7 are all
            // 0x55.
            var scanMsg = CanFrame.Create(CreateSendId(nodeAddr, 0x03), new byte[1], true);
            _ = await SendCanMsg(scanMsg);

            // 等待写入模式切换成功
            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
            {
                throw new Exception("切换写入模式失败");
            }
        }

        /// <summary>
        /// 擦除设备数据
        /// </summary>
        /// <param name="nodeAddr">目标节点地址</param>
        /// <param name="fileSize">文件大小</param>
        /// <param name="cts">取消通知</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task EraseDeviceData(uint nodeAddr, uint fileSize, CancellationToken cts)
        {
            _writeType = BinFileWriteTypes.DataErase;
            // BitConverter yields little-endian bytes on common hosts, so reversing them sends the
            // size most significant byte first; for example, 1000 becomes 00 00 03 E8.
            var dataLen = BitConverter.GetBytes(fileSize).Reverse().ToArray();
            // Command code 0x00; success is an empty reply whose ID ends in 8.
            var Msg = CanFrame.Create(CreateSendId(nodeAddr, 0x00), dataLen, true);
            if (!await SendCanMsg(Msg))
            {
                throw new Exception("擦除数据命令发送异常");
            }

            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
            {
                throw new Exception("数据擦除失败");
            }
        }

        /// <summary>
        /// 写入数据块
        /// </summary>
        public async Task WriteDataBlock(uint nodeAddr, int blockIndex, byte[] blockData, CancellationToken cts)
        {
            // Clearing both flags first stops a reply from the previous block from satisfying this
            // block's waits.
            SetWriteStatus(BinFileWriteTypes.DataWriteStart, false);
            SetWriteStatus(BinFileWriteTypes.DataWriteVerify, false);

            // A CRC-16/XMODEM over the raw block is appended as two bytes after the data.
            byte[] blockCrcByte = CanMsgConvert.ConvertIntToTwoBytes(
                (uint)CrcCalculator.Calculate(CrcStandard.Crc16Xmodem, blockData)
            );

            byte[] blockDataCrc = new byte[blockData.Length + 2];
            Buffer.BlockCopy(blockData, 0, blockDataCrc, 0, blockData.Length);
            Buffer.BlockCopy(blockCrcByte, 0, blockDataCrc, blockData.Length, 2);

            var blockDataLen = blockDataCrc.Length;

            // The frame count is the length divided by 8, rounded up; a full block plus CRC is 258
            // bytes, which gives 32 full frames and a 33rd holding 2 bytes.
            var blockDataArray = new (byte[] data, int size)[(blockDataLen / FRAME_GROUP_SIZE) + (blockDataLen % FRAME_GROUP_SIZE > 0 ? 1 : 0)];

            for (int i = 0; i < blockDataLen; i += FRAME_GROUP_SIZE)
            {
                CheckCts(cts);
                // A fresh 8-byte buffer is made for each chunk, so the tail of the last chunk
                // stays zero, and the whole buffer is what gets sent.
                var tempBuffer = new byte[FRAME_GROUP_SIZE];
                int copySize = Math.Min(FRAME_GROUP_SIZE, blockDataLen - i);
                Buffer.BlockCopy(blockDataCrc, i, tempBuffer, 0, copySize);
                blockDataArray[i / FRAME_GROUP_SIZE] = (tempBuffer, copySize);
            }

            _writeType = BinFileWriteTypes.DataWriteStart;
            var dataLenByte = BitConverter.GetBytes(blockDataLen);
            // The start frame holds 0x00, then the block index as 16 bits with the high byte first
            // (upper bits beyond that are lost), then 0x00, then the 4-byte length with the high
            // byte first on little-endian hosts; block 2 with length 258 gives 00 00 02 00 00 00
            // 01 02.
            var Msg = CanFrame.Create(CreateSendId(nodeAddr, 0x01), new byte[] { 0x00, (byte)((blockIndex >> 8) & 0xFF), (byte)((blockIndex >> 0) & 0xFF), 0x00, dataLenByte[3], dataLenByte[2], dataLenByte[1], dataLenByte[0] }, true);
            _ = await SendCanMsg(Msg);

            // 判断是否开始写入成功
            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
            {
                throw new Exception($"开始写入数据失败，数据块 {blockIndex} 执行开始写入异常");
            }

            CheckCts(cts);
            // 写入数据块
            _writeType = BinFileWriteTypes.DataWriteVerify;
            // _writeType is already DataWriteVerify before any data frame goes out, so the empty
            // acknowledgment after the last frame is matched.
            var dataSendId = CreateSendId(nodeAddr, 0x02);
            foreach (var data in blockDataArray)
            {
                CheckCts(cts);
                var dataMsg = CanFrame.Create(dataSendId, data.data, true);
                // Unlike the start frame, a failed data send aborts the block at once.
                if (!await SendCanMsg(dataMsg))
                {
                    throw new Exception($"执行数据写入失败，数据块 {blockIndex} 执行写入异常");
                }
            }

            // 判断是否写入成功
            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
            {
                throw new Exception($"数据写入校验失败，数据块 {blockIndex} 执行校验异常");
            }
        }

        /// <summary>
        /// 运行程序
        /// </summary>
        /// <param name="nodeAddr">目标节点地址</param>
        /// <param name="cts">取消通知</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task RunProgram(uint nodeAddr, CancellationToken cts)
        {
            CheckCts(cts);
            await Task.Delay(SWITCH_RUN_MODE_DELAY_MS, cts);
            // Setting DataWriteClose here lets a reply that arrives before ExitWriteMode polls
            // already set its flag.
            _writeType = BinFileWriteTypes.DataWriteClose;
            // Command code 0x05 again, now with four 0xAA bytes; no reply is awaited here, only
            // fixed pauses around the send.
            var Msg = CanFrame.Create(CreateSendId(nodeAddr, 0x05), new byte[] { 0xAA, 0xAA, 0xAA, 0xAA }, true);
            LogMsg("正在发送切换运行模式命令");
            if (!await SendCanMsg(Msg))
            {
                throw new Exception("切换运行模式Can消息发送异常");
            }

            await Task.Delay(SWITCH_RUN_MODE_DELAY_MS, cts);
            LogMsg("切换运行模式命令发送完成");
        }

        /// <summary>
        /// 退出写入模式
        /// </summary>
        /// <param name="nodeAddr">目标节点地址</param>
        /// <param name="fileSize">文件大小</param>
        /// <param name="cts">取消通知</param>
        /// <exception cref="Exception"></exception>
        /// <exception cref="OperationCanceledException"></exception>
        public async Task ExitWriteMode(uint nodeAddr, uint fileSize, CancellationToken cts)
        {
            CheckCts(cts);
            LogMsg("正在等待运行模式切换完成");
            _writeType = BinFileWriteTypes.DataWriteClose;
            var Msg = CanFrame.Create(CreateSendId(nodeAddr, 0x03), new byte[1], true);
            if (!await SendCanMsg(Msg))
            {
                throw new Exception("检查程序状态, Can消息发送异常");
            }

            // 检查固件是否切换成功
            int timeout = (int)(fileSize / 65535) * TERMINATE_PROGRAM_DELAY_MS + 2000;
            if (!await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, timeout))
            {
                throw new Exception("切换运行模式失败");
            }
            // None makes ProcessCanMessage ignore later frames.
            _writeType = BinFileWriteTypes.None;
        }

        /// <summary>
        /// 停止覆写
        /// </summary>
        public async Task StopRunningSoftware(BootloaderConfigModel config, bool isStart, CancellationToken cts)
        {
            CheckCts(cts);
            LogMsg("检测到启用覆写模式，正在发送停止软件运行命令");

            // isStart chooses which optional baud rate applies: the start-of-write rate before the
            // first stop, or the end-of-write rate when called after programming.
            if (isStart && config.IsWriteStartToggle)
            {
                await ToggleBaudRate(config.WriteStartToggleBaudRate, cts);
            }
            else if (!isStart && config.IsWriteEndToggle)
            {
                await ToggleBaudRate(config.WriteEndToggleBaudRate, cts);
            }

            if (!await SendCanMsg(config.OverwriteMsg))
            {
                throw new Exception("停止命令发送异常");
            }

            await Task.Delay(config.StopProgramCheckDelay, cts);

            if (!config.IsSkipCheckRun)
            {
                // The check is inverted: DataOverwrite is set by any frame with ID 0x1000 or
                // above, so the stop counts as failed if such a frame arrives within the poll
                // window.
                _writeType = BinFileWriteTypes.DataOverwrite;
                if (await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, SWITCH_RUN_MODE_DELAY_MS))
                {
                    throw new Exception("软件运行停止失败");
                }
            }

            LogMsg("软件运行停止成功");
        }

        /// <summary>
        /// 切换波特率
        /// </summary>
        public async Task ToggleBaudRate(CanBaudRate baudRate, CancellationToken cts)
        {
            CheckCts(cts);
            LogMsg($"正在切换波特率为“{baudRate}”");
            try
            {
                await _canService.UpdateBaudRateAsync(baudRate);
                LogMsg($"波特率切换到“{baudRate}”成功");
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown as a plain Exception carrying the message.
                _log?.Error($"切换波特率“{baudRate}”失败，错误信息：{ex.Message}");
                LogMsg($"切换波特率“{baudRate}”失败，错误信息：{ex.Message}");
                throw new Exception($"切换波特率“{baudRate}”失败，错误信息：{ex.Message}");
            }
        }

        public override async Task<BaseResponse> CanBootloader(BootloaderConfigModel config, CancellationToken cts = default)
        {
            LogMsg("正在初始化状态");
            ResetStatus();
            LogMsg("正在状态初始化完成");

            // This first stop call sits outside the try, so its exceptions reach the caller
            // instead of becoming a BaseResponse.
            if (config.IsOverwrite)
            {
                await StopRunningSoftware(config, true, cts);
            }

            try
            {

                // Switches to WriteBaudRate, which is separate from the WriteStartToggleBaudRate
                // applied inside StopRunningSoftware.
                if (config.IsOverwrite && config.IsWriteStartToggle)
                {
                    await ToggleBaudRate(config.WriteBaudRate, cts);
                }

                CheckCts(cts);
                LogMsg("开始扫描节点是否存在");
                await ScanNode(config.WriteDeviceNode, cts);
                LogMsg($"节点扫描完成，节点“{config.WriteDeviceNode}”存在");

                CheckCts(cts);

                LogMsg("开始切换写入模式");
                await EnterWriteMode(config.WriteDeviceNode, cts);
                LogMsg("切换写入模式成功");

                CheckCts(cts);

                LogMsg("开始读取固件文件");
                // The path is trimmed; a failed read falls to the generic catch.
                byte[] fileData = File.ReadAllBytes(config.SelFirmwareFilePath.Trim());
                uint fileSize = (uint)fileData.Length;
                LogMsg($"固件文件读取完成，文件大小: {fileSize}字节");

                CheckCts(cts);

                LogMsg("开始擦除数据");
                await EraseDeviceData(config.WriteDeviceNode, fileSize, cts);
                LogMsg("数据擦除完成");

                CheckCts(cts);

                LogMsg("开始写入固件文件");
                double progress = 0;
                // A 600-byte file gives 3 blocks of 256, 256 and 88 bytes, with progress 42.67,
                // 85.33 and 100. An empty file skips the loop.
                var totalBlocks = (int)Math.Ceiling((double)fileSize / WRITE_BLOCK_SIZE);
                int offset = 0;

                for (int i = 0; i < totalBlocks; i++)
                {
                    CheckCts(cts);
                    int blockLen = (int)Math.Min(WRITE_BLOCK_SIZE, fileSize - offset);
                    byte[] blockData = new byte[blockLen];
                    Buffer.BlockCopy(fileData, offset, blockData, 0, blockLen);
                    await WriteDataBlock(config.WriteDeviceNode, i, blockData, cts);
                    offset += blockLen;
                    progress = ((double)offset / fileSize) * 100;
                    ProgressEvent?.Invoke(_channel, progress);
                }
                // Reported even if the loop already reached 100, so an empty file still reports
                // completion.
                ProgressEvent?.Invoke(_channel, 100);

                LogMsg("固件文件写入完成");

                LogMsg("开始切换运行模式");
                await RunProgram(config.WriteDeviceNode, cts);

                // The optional second stop runs before ExitWriteMode's status query.
                if (config.IsStopProgramCheck)
                {
                    await StopRunningSoftware(config, false, cts);
                }

                await ExitWriteMode(config.WriteDeviceNode, fileSize, cts);

                return new BaseResponse("固件写入成功");
            }
            catch (OperationCanceledException ex)
            {
                LogMsg($"固件写入任务被取消", LogLevel.Warn);
                _log?.Warn($"固件写入任务被取消");
                return new BaseResponse(ex, $"固件写入任务被取消");
            }
            catch (Exception ex)
            {
                LogMsg($"固件写入失败: {ex.Message}", LogLevel.Error);
                _log?.Error($"固件写入失败", ex);
                return new BaseResponse(ex, $"固件写入失败");
            }
        }

        /// <summary>
        /// 创建 CAN 标识符
        /// </summary>
        private uint CreateSendId(uint baseId, uint targetAddress)
        {
            // Multiplies by 10 to append the command code as a decimal digit, then packs each
            // decimal digit into one hex nibble: node 12 with code 3 gives 123, sent as 0x123.
            // Thousands and above all land from bit 12 up, so 12345 gives 0xC345.
            uint baseAddr = baseId * 10 + targetAddress;
            return ((baseAddr / 1000) << 12) | (((baseAddr / 100) % 10) << 8) | (((baseAddr / 10) % 10) << 4) | (baseAddr % 10);
        }

        public override async Task ProcessCanMessage(CanFrame msg)
        {
            // Frames that arrive while no step is waiting are dropped.
            if (_writeType == BinFileWriteTypes.None)
            {
                return;
            }

            // IDs below 0x1000 are ignored for every step, including DataOverwrite.
            if (msg.Id < 0x1000)
            {
                return;
            }

            // The low nibble of the ID; every case except DataOverwrite requires it to be 8.
            var msgEndId = msg.Id & 0x0F;
            switch (_writeType)
            {
                case BinFileWriteTypes.NodeScan:
                    if (msgEndId == 0x08 && msg.DataLength == 8)
                    {
                        // Bytes 1 to 3 are shown as a version; byte 4 equal to 0xAA is labelled
                        // App, and any other value Boot.
                        string version = $"v{msg.Data.Span[1]}.{msg.Data.Span[2]}.{msg.Data.Span[3]}";
                        string firmwareType = msg.Data.Span[4] == 0xAA ? "App" : "Boot";
                        LogMsg($"固件类型: {firmwareType}，版本: {version}", LogLevel.Debug);
                        SetWriteStatus(BinFileWriteTypes.NodeScan, true);
                    }
                    break;
                case BinFileWriteTypes.DataOverwrite:
                    // Any frame that passed the ID filter sets this flag, whatever it contains.
                    SetWriteStatus(BinFileWriteTypes.DataOverwrite, true);
                    break;
                case BinFileWriteTypes.DataWriteOpen:
                    if (msgEndId == 0x08 && msg.DataLength == 8 && msg.Data.Span[4] == 0x55 && msg.Data.Span[5] == 0x55 && msg.Data.Span[6] == 0x55 && msg.Data.Span[7] == 0x55)
                    {
                        SetWriteStatus(BinFileWriteTypes.DataWriteOpen, true);
                    }
                    break;
                case BinFileWriteTypes.DataErase:
                    if (msgEndId == 0x08 && msg.DataLength == 0)
                    {
                        SetWriteStatus(BinFileWriteTypes.DataErase, true);
                    }
                    break;
                case BinFileWriteTypes.DataWriteStart:
                    if (msgEndId == 0x08 && msg.DataLength == 0)
                    {
                        SetWriteStatus(BinFileWriteTypes.DataWriteStart, true);
                    }
                    break;
                case BinFileWriteTypes.DataWriteVerify:
                    if (msgEndId == 0x08 && msg.DataLength == 0)
                    {
                        SetWriteStatus(BinFileWriteTypes.DataWriteVerify, true);
                    }
                    break;
                case BinFileWriteTypes.DataWriteClose:
                    if (msgEndId == 0x08 && msg.DataLength == 8)
                    {
                        // Only a reply with bytes 4 to 7 all 0xAA sets the flag; any other 8-byte
                        // reply is still logged below but leaves the wait running.
                        if (msg.Data.Span[4] == 0xAA && msg.Data.Span[5] == 0xAA && msg.Data.Span[6] == 0xAA && msg.Data.Span[7] == 0xAA)
                        {
                            LogMsg($"切换运行模式成功", LogLevel.Info);
                            SetWriteStatus(BinFileWriteTypes.DataWriteClose, true);
                        }

                        string version = $"v{msg.Data.Span[1]}.{msg.Data.Span[2]}.{msg.Data.Span[3]}";
                        string firmwareType = msg.Data.Span[4] == 0xAA ? "App" : "Boot";
                        LogMsg($"固件类型: {firmwareType}，版本: {version}", LogLevel.Success);
                    }
                    break;
            }
        }
    }
}
