/*
 * Runs a firmware update over CAN from an S19 image. CanBootloader loads the file, sends a start
 * frame, switches the target into write mode, streams each record's CAN chunks with an
 * end-of-record command after each record, and then sends the end-bootloader command. Incoming
 * frames reach ProcessCanMessage, which reads the shared _writeType to decide which reply is
 * awaited and marks the matching WriteTypeConfig entry as executed. The sender polls those entries
 * through GetWriteStatus inside CheckWriteStatus, so each step must set _writeType and clear its
 * flag before sending.
 */
using CanLink.Core;
using System.Collections.Generic;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Models;
using SyneZo.Core.Interfaces;
using SyneZo.Core.Models;

namespace SyneZo.Agreement.Agreements;

/// <summary>
/// CAN总线的Bootloader协议-S19文件格式
/// </summary>
[Obsolete("该类已过时，请使用新的 Bootloader 类库")]
public class CanBootloaderS19 : CanBootloaderBase {
    #region 配置和初始化
    /// <summary>
    /// Both constructors hand the log and channel to the base class; this one keeps the given log,
    /// and the other passes null for it.
    /// </summary>
    public CanBootloaderS19(ICanLog log, ICanChannel canService) : base(log, canService) {
    }

    /// <summary>
    /// Without a log, the _log?. calls in the catch blocks do nothing.
    /// </summary>
    public CanBootloaderS19(ICanChannel canService) : base(null, canService) {
    }
    #endregion

    #region 相关属性
    /// <summary>
    /// 文件信息
    /// </summary>
    private BootloaderFileS19Model _fileInfo;

    /// <summary>
    /// 固件命令发送状态
    /// </summary>
    private S19FileWriteTypes _writeType = S19FileWriteTypes.None;

    /// <summary>
    /// 接收帧数量
    /// </summary>
    private int _receiveFrameCount;

    /// <summary>
    /// 应收帧数量
    /// </summary>
    private int _receiveFrameCountShould;

    /// <summary>
    /// 烧录开始ID
    /// </summary>
    private const uint START_BOOTLOADER_ID = 0x1B00F5F4;

    /// <summary>
    /// 固件命令发送ID
    /// </summary>
    private const uint COMMAND_ID = 0x1B01F5F4;

    /// <summary>
    /// 固件响应ID
    /// </summary>
    private const uint RESPONSE_ID = 0x1B01F4F5;

    /// <summary>
    /// 启动Bootloader
    /// </summary>
    private const byte OPCODE_START = 0xAA;

    /// <summary>
    /// 切换写入模式
    /// </summary>
    private const byte OPCODE_SWITCH_WRITE_MODE = 0xFF;

    /// <summary>
    /// 写入数据结束
    /// </summary>
    private const byte OPCODE_WRITE_DATA_END = 0xFE;

    /// <summary>
    /// 结束Bootloader
    /// </summary>
    private const byte OPCODE_END_BOOTLOADER = 0xFB;

    /// <summary>
    /// Bootloader结束
    /// </summary>
    private const byte RESP_C1 = 0xC1;

    /// <summary>
    /// 写入数据结束
    /// </summary>
    private const byte RESP_C2 = 0xC2;

    /// <summary>
    /// 写入数据开始
    /// </summary>
    private const byte RESP_C3 = 0xC3;

    /// <summary>
    /// 写入数据命令-结束
    /// </summary>
    private bool _writeDataEndC2;

    /// <summary>
    /// 写入数据命令-开始
    /// </summary>
    private bool _writeDataStartC3;

    /// <summary>
    /// 写入命令类型
    /// </summary>
    private List<WriteTypeConfig> _writeTypeList = [
        new WriteTypeConfig(S19FileWriteTypes.ChipUnlock),
        new WriteTypeConfig(S19FileWriteTypes.StartBootloader),
        new WriteTypeConfig(S19FileWriteTypes.SwitchWriteMode),
        new WriteTypeConfig(S19FileWriteTypes.WriteData),
        new WriteTypeConfig(S19FileWriteTypes.WriteDataEnd),
        new WriteTypeConfig(S19FileWriteTypes.EndBootloader)
    ];

    /// <summary>
    /// Holds one completion flag per command step. ProcessCanMessage sets it to true when the
    /// awaited reply arrives, and the sender clears it before sending, so a true left over from an
    /// earlier chunk or record is not taken as confirmation.
    /// </summary>
    private class WriteTypeConfig(S19FileWriteTypes writeType) {
        /// <summary>
        /// 文件写入类型
        /// </summary>
        public S19FileWriteTypes WriteType { get; set; } = writeType;

        /// <summary>
        /// 是否执行
        /// </summary>
        public bool IsExecute { get; set; } = false;
    }

    /// <summary>
    /// 获取固件命令发送状态
    /// </summary>
    /// <param name="writeType"></param>
    /// <returns></returns>
    private bool GetWriteStatus(S19FileWriteTypes writeType) {
        // Steps not in _writeTypeList, such as None or EnterDebugMode, find no entry and report
        // false.
        WriteTypeConfig config = _writeTypeList.FirstOrDefault(x => x.WriteType == writeType);
        if (config == null) {
            return false;
        }
        return config.IsExecute;
    }

    /// <summary>
    /// 设置固件命令发送状态
    /// </summary>
    /// <param name="writeType"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private void SetWriteStatus(S19FileWriteTypes writeType, bool status) {
        // Steps missing from the list are ignored, so setting their flag has no effect.
        WriteTypeConfig config = _writeTypeList.FirstOrDefault(x => x.WriteType == writeType);
        if (config != null) {
            config.IsExecute = status;
        }
    }
    #endregion

    #region 执行
    /// <summary>
    /// CAN总线的Bootloader协议-S19文件格式
    /// </summary>
    /// <param name="config">配置模型</param>
    /// <param name="cts"></param>
    /// <returns></returns>
    public override async Task<BaseResponse> CanBootloader(BootloaderConfigModel config, CancellationToken cts = default) {
        #region 初始化
        // Clears every flag, the step and the expected count so a second run on the same instance
        // starts from false flags; _receiveFrameCount is reset later, just before the write-mode
        // switch.
        LogMsg("正在初始化状态", LogLevel.Info);
        _receiveFrameCountShould = 0;
        _writeType = S19FileWriteTypes.None;
        foreach(WriteTypeConfig item in this._writeTypeList) {
            item.IsExecute = false;
        }
        LogMsg("状态初始化完成", LogLevel.Info);
        #endregion

        #region 加载文件
        try {
            // A cancellation here falls into the generic catch below and is reported as a load
            // error, not as a cancellation.
            CheckCts(cts);
            LogMsg("开始加载文件", LogLevel.Info);
            _fileInfo = new BootloaderFileS19Model();
            _fileInfo.LoadFile(config.SelFirmwareFilePath);
            LogMsg("文件加载完成", LogLevel.Info);
            #region 计算实际收包帧数量
            // The expected reply count is computed only in high-speed mode; otherwise it stays 0
            // and the final check is skipped.
            if (config.IsHighSpeed) {
                LogMsg("正在计算收包帧数量", LogLevel.Info);
                // 响应启动Bootloader命令状态包
                int step1 = 1; 
                // 响应修改写入模式命令状态包
                int step2 = _fileInfo.Records.Sum(r => r.Data_Can.Count);
                // 响应每次数据写入命令包
                int step3 = _fileInfo.Records.Count * 2;
                // 响应结束Bootloader命令状态包
                int step4 = 1;
                // The total is 1 + the number of CAN chunks + 2 per record + 1. For two records of
                // 3 and 4 chunks this gives 1 + 7 + 4 + 1 = 13.
                _receiveFrameCountShould = step1 + step2 + step3 + step4;
                LogMsg($"收包帧数量计算完成，应收帧数量：{_receiveFrameCountShould}", LogLevel.Info);
            }
            #endregion
        } catch(Exception e) {
            // Load failures return at once without logging, before any frame is sent.
            return new BaseResponse(e, "加载文件异常: " + e.Message);
        }
        #endregion

        try {
            #region 启动Bootloader
            CheckCts(cts);
            LogMsg("开始发送启动Bootloader命令", LogLevel.Info);
            _writeType = S19FileWriteTypes.StartBootloader;
            // The start frame carries OPCODE_START twice on its own ID. No reply is awaited for
            // it, only the fixed delay below.
            CanFrame start_msg = CanFrame.Create(START_BOOTLOADER_ID, new byte[] { OPCODE_START, OPCODE_START }, true);

            // 发送启动命令
            bool startSuccess = await SendCanMsg(start_msg);
            if (!startSuccess) {
                throw new Exception("启动Bootloader命令发送失败");
            }
            // Cancelling during this delay throws OperationCanceledException, which the first
            // catch reports as a cancelled task.
            await Task.Delay(2000, cts);
            LogMsg("启动Bootloader命令发送成功", LogLevel.Info);
            #endregion

            #region 修改写入模式
            // Resetting _receiveFrameCount discards frames counted during the start step, so the
            // final comparison covers replies from the write-mode switch onward.
            CheckCts(cts);
            // 重置接收帧数量
            _receiveFrameCount = 0;
            LogMsg("开始切换写入模式", LogLevel.Info);
            _writeType = S19FileWriteTypes.SwitchWriteMode;
            CanFrame switch_msg = CanFrame.Create(COMMAND_ID, new byte[] { OPCODE_SWITCH_WRITE_MODE }, true);

            // 发送切换写入模式命令
            var success = await SendCanMsg(switch_msg);
            if (!success) {
                throw new Exception("切换写入模式命令发送失败");
            }
            LogMsg("切换写入模式命令发送成功", LogLevel.Info);

            //等待接收数据
            success = await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, 100);
            // The switch is confirmed when ProcessCanMessage sees a C3 reply on RESPONSE_ID while
            // _writeType is SwitchWriteMode.
            if (!success) {
                throw new Exception("切换写入模式失败");
            }
            LogMsg("切换写入模式成功", LogLevel.Info);
            #endregion

            #region 开始数据
            CheckCts(cts);
            LogMsg("开始写入数据", LogLevel.Info);
            // Progress is weighted by each record's S19 data count, not by its number of CAN
            // chunks.
            int totalDataCount = _fileInfo.Records.Sum(r => r.Data_S19.Count);
            //已处理数据量
            int processedDataCount = 0;
            double progress = 0;
            // In high-speed mode only the first chunk of the whole file waits for its
            // acknowledgement, and later chunks are sent back to back. In normal mode every chunk
            // waits.
            bool isFirstWrite = true;

            CanFrame write_msg = default;
            CanFrame write_end_msg = default;
            CanFrame end_msg = default;

            foreach(S19LineRecord record in _fileInfo.Records) {
                CheckCts(cts);
                List<byte[]> dataB8List = record.Data_Can;
                foreach(byte[] dataB8 in dataB8List) {
                    CheckCts(cts);
                    // _writeType is set again for every chunk because the end-of-record step below
                    // changes it.
                    _writeType = S19FileWriteTypes.WriteData;
                    // 重置写入状态
                    this.SetWriteStatus(S19FileWriteTypes.WriteData, false);
                    write_msg = CanFrame.Create(COMMAND_ID, dataB8, true);
                    success = await SendCanMsg(write_msg);
                    if (!success) {
                        throw new Exception("数据写入命令发送失败");
                    }
                    //确认收到
                    if (isFirstWrite || !config.IsHighSpeed) {
                        success = await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, 5000);
                        if (!success) {
                            throw new Exception("数据写入失败");
                        }
                        isFirstWrite = false;
                    }
                }
                // The end-of-record command needs two replies, C2 and C3. Both flags are cleared
                // first so that replies from the previous record do not count.
                _writeType = S19FileWriteTypes.WriteDataEnd;
                _writeDataEndC2 = false;
                _writeDataStartC3 = false;
                // 重置写入状态
                this.SetWriteStatus(S19FileWriteTypes.WriteDataEnd, false);
                write_end_msg = CanFrame.Create(COMMAND_ID, new byte[] { OPCODE_WRITE_DATA_END }, true);
                success = await SendCanMsg(write_end_msg);
                if (!success) {
                    throw new Exception("数据写入结束命令发送失败");
                }

                //确认收到
                success = await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, 100);
                if (!success) {
                    throw new Exception("数据写入结束失败");
                }

                //计算进度
                processedDataCount += record.Data_S19.Count;
                //当前进度
                progress = (double)processedDataCount / totalDataCount;
                // Progress is a percentage: with a total Data_S19 count of 200 and 50 done, 50 /
                // 200 = 0.25 is published as 25.
                progress *= 100;
                //发布进度
                ProgressEvent?.Invoke(_channel, progress);
            }
            LogMsg("数据写入完成", LogLevel.Info);
            #endregion

            #region 结束Bootloader
            // Ending the bootloader is confirmed by a C1 reply on RESPONSE_ID.
            CheckCts(cts);
            LogMsg("正在切换运行模式", LogLevel.Info);
            _writeType = S19FileWriteTypes.EndBootloader;
            end_msg = CanFrame.Create(COMMAND_ID, new byte[] { OPCODE_END_BOOTLOADER }, true);
            success = await SendCanMsg(end_msg);
            if (!success) {
                throw new Exception("切换运行模式命令发送失败");
            }
            LogMsg("切换运行模式命令发送成功", LogLevel.Info);

            //等待接收数据
            success = await CheckWriteStatus(() => GetWriteStatus(_writeType), cts, 100);
            if (!success) {
                throw new Exception("切换运行模式失败");
            }
            LogMsg("切换运行模式成功", LogLevel.Info);
            _writeType = S19FileWriteTypes.None;
            // _writeType was set to None just above so that frames arriving after the last reply
            // are not counted. The count is checked only for high-speed runs that are not batch
            // writes.
            if (config.IsHighSpeed && !config.IsBatchWrite) {
                LogMsg($"实际收包帧数量：{_receiveFrameCount}，应收帧数量：{_receiveFrameCountShould}", LogLevel.Info);
                // A mismatch fails the run even though every awaited reply arrived, because in
                // high-speed mode most data chunks were never confirmed one by one.
                if (_receiveFrameCount != _receiveFrameCountShould) {
                    throw new Exception("烧录失败，收包帧数量不一致, 烧录丢包");
                }
            }
            // 发布进度
            ProgressEvent?.Invoke(_channel, 100);
            return new BaseResponse("固件写入成功");
            #endregion
        } catch(OperationCanceledException e) {
            // Cancellation thrown after the file load lands here and is logged as a warning.
            LogMsg("固件写入任务被取消", LogLevel.Warn);
            _log?.Info("固件写入任务被取消");
            return new BaseResponse(e, "固件写入任务被取消");
        } catch(Exception e) {
            // Any other failure, including the exceptions thrown above for failed sends or waits,
            // returns a response carrying the exception.
            LogMsg("固件写入失败: " + e.Message, LogLevel.Error);
            _log?.Error("固件写入失败", e);
            return new BaseResponse(e, "固件写入失败" + e.Message);
        }
    }

    /// <summary>
    /// Runs for each received frame and sends nothing. It counts every frame of any ID while a step
    /// is active and sets the flag that the current step waits for.
    /// </summary>
    public override async Task ProcessCanMessage(CanFrame msg) {
        // 控制一下，正在工作的时候才累计接收数据
        if (_writeType != S19FileWriteTypes.None) {
            // 统计接收的帧数
            _receiveFrameCount++;
        }
        // A reply is judged by the step named in _writeType at the moment it arrives, so a late
        // reply is matched against whatever step the sender has moved on to.
        switch(_writeType) {
            //芯片解锁
            case S19FileWriteTypes.ChipUnlock:
                // For chip unlock the ID is read as hex text. The first two digits must be 50, and
                // the third digit, parsed as a number, must equal the first data byte; for ID
                // 0x503 the head is "50" and byte 0 must be 3.
                const byte B8_50 = 0x50;
                string id_hex = msg.Id.ToString("X");
                // IDs shorter than three hex digits are skipped before the substring reads.
                if (id_hex.Length < 3) {
                    break;
                }
                byte b8Res = Convert.ToByte(id_hex.Substring(2, 1));
                string id_head = id_hex[0..2];
                if (id_head.Equals(B8_50.ToString("X")) && msg.Data.Span[0] == b8Res) {
                    // After the ID check passes, bytes 1 and 2 must be 0x5A and 0xFF to mark the
                    // unlock as done.
                    if (msg.Data.Span[1] == 0x5A && msg.Data.Span[2] == 0xFF) {
                        this.SetWriteStatus(S19FileWriteTypes.ChipUnlock, true);
                    }
                }
                break;
            //切换写入模式
            case S19FileWriteTypes.SwitchWriteMode:
                // The write-mode switch and each data chunk are both acknowledged by C3 on
                // RESPONSE_ID.
                if(msg.Id == RESPONSE_ID) {
                    if(msg.Data.Span[0] == RESP_C3) {
                        this.SetWriteStatus(S19FileWriteTypes.SwitchWriteMode, true);
                    }
                }
                break;
            //写数据命令
            case S19FileWriteTypes.WriteData:
                // Any C3 on RESPONSE_ID confirms the current chunk; nothing checked here ties the
                // reply to a particular chunk.
                if (msg.Id == RESPONSE_ID) {
                    if (msg.Data.Span[0] == RESP_C3) {
                        this.SetWriteStatus(S19FileWriteTypes.WriteData, true);
                    }
                }
                break;
            case S19FileWriteTypes.WriteDataEnd:
                if(msg.Id == RESPONSE_ID) {
                    if(msg.Data.Span[0] == RESP_C2) {
                        _writeDataEndC2 = true;
                    }
                    if (msg.Data.Span[0] == RESP_C3) {
                        _writeDataStartC3 = true;
                    }
                }

                // C2 and C3 may come in either order and in separate frames. The step completes
                // once both have been seen since the flags were cleared.
                if (_writeDataEndC2 && _writeDataStartC3) {
                    this.SetWriteStatus(S19FileWriteTypes.WriteDataEnd, true);
                }
                break;
            //结束Bootloader
            case S19FileWriteTypes.EndBootloader:
                // Only C1 completes this step; other replies are still counted but change nothing.
                if(msg.Id == RESPONSE_ID) {
                    if(msg.Data.Span[0] == RESP_C1) {
                        this.SetWriteStatus(S19FileWriteTypes.EndBootloader, true);
                    }
                }
                break;
            // Frames during StartBootloader, EnterDebugMode or None set no flag. The first two are
            // still counted.
            case S19FileWriteTypes.EnterDebugMode:
                break;
        }
    }
    #endregion

}
