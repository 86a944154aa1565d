/*
 * Builds the outgoing CAN frames for the monitoring device commands and wraps each one in an
 * AgreementResponse. Every frame is created as an extended frame with a fixed ID ending in F5F4.
 * Its payload is either a single zero byte or a short fixed layout that carries the caller's
 * arguments. Several layouts put an operation code in byte 0 that the matching parser in
 * ZHMonitoringAgreement_Parse expects to see again in the reply, so a change on one side needs the
 * same change on the other. Barcode writes use two builders: a one-byte length frame and a
 * five-frame data set.
 */
using System;
using System.Linq;
using System.Text;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using CanLink.Core;

namespace SyneZo.Agreement.Agreements
{
    public partial class ZHMonitoringAgreement : IMonitoringMsgCreate
    {
        #region 生成写入条码消息
        /// <summary>
        /// 创建条码长度写入请求
        /// </summary>
        /// <param name="barcodeLength">条码长度</param>
        /// <returns>写条码长度消息</returns>
        public AgreementResponse<CanFrame> CreateWriteBarcodeLenMsg(byte barcodeLength)
        {
            // The single payload byte is the barcode length. The data frames built below don't
            // carry it, and ParseReadBarcodeMsg likewise takes the length from a separate first
            // frame and uses it to cut the barcode out of the zero-padded buffer.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11C1F5F4, new[] { barcodeLength }, true));
        }


        /// <summary>
        /// 创建写入条码命令（由5个CAN帧组成）
        /// </summary>
        /// <param name="barcode">条码（最大32字节）</param>
        /// <returns>条码写入CAN帧数组</returns>
        public AgreementResponse<CanFrame[]> CreateWriteBarcodeMsg(string barcode)
        {
            // 1. 转换条码为ASCII字节数组
            byte[] barcodeBytes = Encoding.ASCII.GetBytes(barcode);

            // 2. 限制条码长度（最大32字节）
            byte[] barcodeData = new byte[32];
            // Math.Min cuts barcodes longer than 32 bytes, and shorter ones stay zero-padded
            // because new byte[32] starts zeroed. For "ABC" the buffer is 41 42 43 followed by 29
            // zero bytes. Encoding.ASCII turns non-ASCII characters into '?', and a null barcode
            // throws ArgumentNullException from GetBytes.
            Buffer.BlockCopy(barcodeBytes, 0, barcodeData, 0, Math.Min(barcodeBytes.Length, 32));

            // Data frame IDs step by 0x10000, so the four data frames go out as 0x11C2F5F4,
            // 0x11C3F5F4, 0x11C4F5F4 and 0x11C5F5F4, and the CRC frame at 0x11C6F5F4 continues the
            // same sequence.
            uint baseId = 0x11C2F5F4;
            CanFrame[] frames = new CanFrame[5];

            // 帧1-4：条码数据
            for (int i = 0; i < 4; i++)
            {
                byte[] frameData = new byte[8];
                // Frame i takes bytes i*8 to i*8+7 of the padded buffer, so the four frames cover
                // all 32 bytes in order. For "ABC", frame 0 carries 41 42 43 00 00 00 00 00 and
                // frames 1 to 3 are all zero.
                Buffer.BlockCopy(barcodeData, i * 8, frameData, 0, 8);
                frames[i] = CanFrame.Create(baseId + (uint)(i * 0x10000), frameData, true);
            }

            // 帧5：CRC校验
            byte[] crc = CrcCalculator.CalculateBytes(CrcStandard.Crc16Modbus, barcodeData);
            frames[4] = CanFrame.Create(0x11C6F5F4, crc, true);

            // The array holds the four data frames first and the CRC frame last.
            return new AgreementResponse<CanFrame[]>(frames);
        }

        /// <summary>
        /// 创建读取条码命令
        /// </summary>
        /// <param name="deviceIndex">设备号（参考编码过程）</param>
        /// <returns>读取条码的CAN帧</returns>
        public AgreementResponse<CanFrame> CreateReadBarcodeMsg(byte deviceIndex)
        {
            // The single payload byte selects which device's barcode is read.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11CAF5F4, new byte[] { deviceIndex }, true));
        }
        #endregion

        #region 生成电子编码过程消息
        /// <summary>
        /// 创建单项编码消息
        /// </summary>
        /// <param name="deviceIndex">设备编号（1 - 255）</param>
        /// <returns>单项编码消息</returns>
        public AgreementResponse<CanFrame> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            // Only byte 1 varies, and it carries the device index; the other seven bytes are
            // fixed. ParseExecuteSingleEncodingMsg expects the reply to repeat that index in its
            // byte 1.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x1A90F5F4, new byte[] { 0x01, deviceIndex, 0x03, 0x01, 0, 0 ,0 ,0 }, true));
        }


        /// <summary>
        /// 创建读取编码电压信号消息
        /// </summary>
        /// <returns>读取编码电压信号消息</returns>
        public AgreementResponse<CanFrame> CreateReadEncodingVoltageMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x1A91F5F4, new byte[1]/*一个没用的数据*/, true));
        }

        /// <summary>
        /// 创建执行电压编码消息
        /// </summary>
        /// <param name="encodingByte">编码电压值</param>
        /// <returns>执行电压编码消息</returns>
        public AgreementResponse<CanFrame> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            // Bytes go out as voltage high, voltage low, then encoding ID. These are the same
            // EncodingByte fields that ParseReadEncodingVoltageMsg fills from a reply, except
            // EncodingId, which that parser doesn't set.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x1A92F5F4, new byte[] { encodingByte.VoltageByteHigh , encodingByte.VoltageByteLow, encodingByte.EncodingId }, true));
        }

        #endregion

        #region 生成进入/退出调试模式消息
        /// <summary>
        /// 创建进入/退出调试模式消息
        /// </summary>
        /// <param name="isEnter">是否进入</param>
        /// <returns>调试模式消息</returns>
        public AgreementResponse<CanFrame> CreateEnterDebugModeMsg(bool isEnter)
        {
            // true becomes 1 and false becomes 0 in the single payload byte.
            byte typeFlag = (byte)(isEnter ? 0x01 : 0x00);
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x1A23F5F4, new[] { typeFlag }, true));
        }
        #endregion

        #region 生成自动编码消息
        /// <summary>
        /// 创建自动编码消息
        /// </summary>
        /// <param name="startIndex">编码起始编号 (1 – 255)</param>
        /// <param name="count">编码个数 (1 – 255)</param>
        /// <returns>自动编码消息</returns>
        public AgreementResponse<CanFrame> CreateAutoEncodingMsg(byte startIndex, byte count)
        {
            // The count comes before the start index, the opposite of the parameter order. For
            // startIndex 1 and count 10 the payload is 02 0A 01. ParseAutoEncodingMsg reads the
            // reply with the count in byte 1 and the start in byte 2.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x1A20F5F4, new byte[] { 2, count, startIndex }, true));
        }
        #endregion

        #region 生成读取设备版本信息消息
        /// <summary>
        /// 创建读取设备信息消息
        /// </summary>
        /// <returns>读取设备信息消息</returns>
        public AgreementResponse<CanFrame> CreateReadVersionMsg()
        {
            // Version, self-check, sensor-info, sensor-data and clear-fault requests all send the
            // same one zero byte; only the ID tells them apart.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A8F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 生成一键自检消息
        /// <summary>
        /// 创建执行设备自检消息
        /// </summary>
        /// <returns>执行设备自检消息</returns>
        public AgreementResponse<CanFrame> CreateExecuteSelfCheckMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A7F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 生成获取传感器类型和数量消息
        /// <summary>
        /// 创建读取传感器类型消息
        /// </summary>
        /// <returns>读取传感器类型消息</returns>
        public AgreementResponse<CanFrame> CreateReadSensorInfoMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11ADF5F4, new byte[1]/*一个没用的数据*/, true));
        }

        #endregion

        #region 生成读取不同类型传感器数据消息

        #region 温度
        /// <summary>
        /// 创建读取温度消息
        /// </summary>
        /// <returns>读取温度消息</returns>
        public AgreementResponse<CanFrame> CreateReadTemperatureMsg()
        {
            // Sensor read requests carry no sensor count. The matching parsers get the count from
            // the SensorRequestModel the caller supplies with the reply.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A1F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 烟雾
        /// <summary>
        /// 创建读取烟雾消息
        /// </summary>
        /// <returns>读取烟雾消息</returns>
        public AgreementResponse<CanFrame> CreateReadSmokeMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A2F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 酒精
        /// <summary>
        /// 创建读取酒精消息
        /// </summary>
        /// <returns>读取酒精消息</returns>
        public AgreementResponse<CanFrame> CreateReadAlcoholMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A3F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 氢气
        /// <summary>
        /// 创建读取氢气消息
        /// </summary>
        /// <returns>读取氢气消息</returns>
        public AgreementResponse<CanFrame> CreateReadHydrogenMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A4F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 一氧化碳
        /// <summary>
        /// 创建读取一氧化碳消息
        /// </summary>
        /// <returns>读取一氧化碳消息</returns>
        public AgreementResponse<CanFrame> CreateReadCOMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A5F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion
        #endregion

        #region 启动分阀消息
        /// <summary>
        /// Takes no arguments and sends the fixed pair 01 FE. ParseValveStartMsg reports success
        /// only when the reply repeats exactly these two bytes.
        /// </summary>
        public AgreementResponse<CanFrame> CreateValveStartMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A6F5F4, new byte[] { 0x01, 0xFE }, true));
        }
        #endregion

        #region 清除故障消息
        /// <summary>
        /// 创建清除故障消息
        /// </summary>
        /// <returns>清除故障消息</returns>
        public AgreementResponse<CanFrame> CreateClearFaultMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11A9F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 一氧化碳灵敏度
        /// <summary>
        /// 创建读取一氧化碳灵敏度消息
        /// </summary>
        /// <returns>读取一氧化碳灵敏度消息</returns>
        public AgreementResponse<CanFrame> CreateReadCOSensitivityMsg()
        {
            // Byte 0 is 0x01, and ParseReadCOSensitivityMsg expects that 1 again in byte 0 of the
            // reply. Byte 1 goes out as 0x00, and a successful reply carries 0xFF there.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11B1F5F4, new byte[] { 0x01 ,0x00}, true));
        }

        /// <summary>
        /// 创建写入一氧化碳灵敏度消息
        /// </summary>
        /// <param name="deviceId">设备编号</param>
        /// <param name="coSsensitivity">一氧化碳灵敏度值</param>
        /// <returns>写入一氧化碳灵敏度消息</returns>
        public AgreementResponse<CanFrame> CreateWriteCOSensitivityMsg(byte deviceId, double coSsensitivity)
        {
            // The sensitivity goes out in thousandths as a big-endian 16-bit value. For example,
            // 1.234 becomes 1234, giving high byte 4 and low byte 210. The value is rounded to the
            // nearest thousandth first, so 1.005 (1004.999… in floating point) is sent as 1005.
            double val = Math.Round(coSsensitivity * 1000);
            // Only sensitivities from 0 to 65.535 fit the two bytes, because the value scaled to
            // thousandths has to stay within 0 to 65535.
            byte highByte = (byte)(val / 256);
            byte lowByte = (byte)(val % 256);
            // The layout is 01, 00, device ID, high, low. ParseWriteCOSensitivityMsg decodes the
            // reply from the same positions: it checks byte 0 for 1, byte 1 for 0xFF and byte 2
            // for the device number, then reads the value back from bytes 3 and 4.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11AAF5F4, new byte[] { 0x01, 0x00,deviceId ,highByte, lowByte}, true));
        }

        /// <summary>
        /// 创建执行一氧化碳零点校准消息
        /// </summary>
        /// <param name="index">浓度索引，从0开始</param>
        /// <returns>执行一氧化碳零点校准消息</returns>
        public AgreementResponse<CanFrame> CreateExecuteCOZeroCalibrationMsg(byte index = 0)
        {
            // Calibration and reset share ID 0x11ABF5F4 and differ only in the last byte: 1 here
            // and 0 in CreateExecuteCOZeroResetMsg.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11ABF5F4, new byte[] { 0x01, index ,0x01}, true));
        }

        /// <summary>
        /// 创建执行一氧化碳零点校准重置消息
        /// </summary>
        /// <param name="index">浓度索引，从0开始</param>
        /// <returns>执行一氧化碳零点校准重置消息</returns>
        public AgreementResponse<CanFrame> CreateExecuteCOZeroResetMsg(byte index = 0)
        {
            // The last byte 0 selects reset; everything else matches the calibration request
            // above.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11ABF5F4, new byte[] { 0x01, index, 0x00 }, true));
        }
        #endregion

        #region 设备类型
        /// <summary>
        /// 创建读取设备类型消息
        /// </summary>
        /// <returns>读取设备类型消息</returns>
        public AgreementResponse<CanFrame> CreateReadDeviceTypeMsg()
        {
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11ACF5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

        #region 烟雾灵敏度
        /// <summary>
        /// 创建读取烟雾灵敏度消息
        /// </summary>
        /// <param name="deviceIndex">设备编号</param>
        /// <returns>读取烟雾灵敏度消息</returns>
        public AgreementResponse<CanFrame> CreateReadSmokeSensitivityMsg(byte deviceIndex)
        {
            // Byte 0 is an operation code: 0 for read, 1 for write and 2 for reset to default. The
            // three smoke sensitivity parsers check byte 0 of the reply against the same code.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11AEF5F4, new byte[] { 0x00 ,deviceIndex}, true));
        }

        /// <summary>
        /// 创建写入烟雾灵敏度消息
        /// </summary>
        /// <param name="deviceIndex">设备编号</param>
        /// <param name="smokeValue">烟雾值</param>
        /// <returns>写入烟雾灵敏度消息</returns>
        public AgreementResponse<CanFrame> CreateWriteSmokeSensitivityMsg(byte deviceIndex,int smokeValue)
        {
            // smokeValue is split into a big-endian pair and must lie in 0 to 65535 to fit. For
            // 1000, the high byte is 3 and the low byte is 232 (3 * 256 + 232 = 1000).
            byte highByte = (byte)(smokeValue / 256);
            byte lowByte = (byte)(smokeValue % 256);
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11AFF5F4, new byte[] { 0x01 , deviceIndex, highByte , lowByte}, true));
        }

        /// <summary>
        /// 创建烟雾灵敏度重置默认值消息
        /// </summary>
        /// <param name="deviceIndex">设备编号</param>
        /// <returns>烟雾灵敏度重置默认值消息</returns>
        public AgreementResponse<CanFrame> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex)
        {
            // Operation code 2 marks reset, and ParseSmokeSensitivityResetDefaultMsg requires 2 in
            // byte 0 of the reply.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11B0F5F4, new byte[] { 0x02, deviceIndex }, true));
        }
        #endregion

        #region 温湿度
        /// <summary>
        /// 创建读取温湿度消息
        /// </summary>
        /// <returns>读取温湿度消息</returns>
        public AgreementResponse<CanFrame> CreateReadTempHumidityMsg()
        {
            // Like the other read requests, the payload is one zero byte; ParseReadTempHumidityMsg
            // reads four bytes from the reply.
            return new AgreementResponse<CanFrame>(CanFrame.Create(0x11B2F5F4, new byte[1]/*一个没用的数据*/, true));
        }
        #endregion

    }
}
