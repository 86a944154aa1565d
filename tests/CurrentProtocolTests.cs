/*
 * Runs each monitoring agreement the way a caller does: build a request, classify the device's
 * reply with VerifyMsgType, then parse it. Requests are extended frames whose ids end in F5F4, and
 * replies put a signature ending in F4 above the device byte Dev. Most tests run against both
 * agreement classes through MemberData. The temperature-humidity test and the CO zero-reset checks
 * use ZHMonitoringAgreement alone. Failure cases check that bad replies come back as a false
 * Result or an exception inside the response, never as a thrown exception.
 */
using System.Text;
using CanLink.Core;
using SyneZo.Agreement.Agreements;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;

namespace SyneZo.Agreement.Tests;

/// <summary>
/// ZHMonitoringAgreement and ZHMonitoringAgreement_1_0_9, used as a caller does: create a request,
/// classify the device's reply with VerifyMsgType, then parse it.
/// </summary>
public class CurrentProtocolTests
{
    /// <summary>
    /// Dev is the lowest id byte of every reply built by Reply, and it is the device id that
    /// verification and parsing must report.
    /// </summary>
    private const byte Dev = 7;

    /// <summary>
    /// Every MemberData theory runs once for each agreement in this list.
    /// </summary>
    public static TheoryData<IMonitoringCanAgreement> Agreements => new() { new ZHMonitoringAgreement(), new ZHMonitoringAgreement_1_0_9() };

    private static AgreementRequest<T> Req<T>(T data) => new() { RequestData = data };

    /// <summary>A reply from device <see cref="Dev"/>: the signature in the upper 24 bits of the id.</summary>
    private static CanFrame Reply(uint signature, params byte[] data) => CanFrame.Create((signature << 8) | Dev, data, true);

    /// <summary>
    /// Compares the whole data array, so the request's length must match exactly as well as its
    /// bytes.
    /// </summary>
    private static void AssertRequest(AgreementResponse<CanFrame> request, uint id, params byte[] data)
    {
        Assert.True(request.IsSuccess);
        Assert.True(request.Data.IsExtended);
        Assert.Equal(id, request.Data.Id);
        Assert.Equal(data, request.Data.Data.ToArray());
    }

    /// <summary>
    /// Returns the frame unchanged so the check can sit inside a parse call; the device id must
    /// come from the lowest id byte.
    /// </summary>
    private static CanFrame Verified(IMonitoringCanAgreement agreement, CanFrame reply, CanMsgType type)
    {
        var verified = agreement.VerifyMsgType(Req(reply));
        Assert.True(verified.IsSuccess, verified.Exception?.Message);
        Assert.Equal(type, verified.Data.Type);
        Assert.Equal(Dev, verified.Data.DeviceId);
        return reply;
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void BarcodeWrittenIsReadBackAndAFlippedByteFailsTheCrc(IMonitoringCanAgreement agreement)
    {
        const string barcode = "ZH-2026-000123";
        // The barcode length goes first, as one byte on its own id.
        AssertRequest(agreement.CreateWriteBarcodeLenMsg((byte)barcode.Length), 0x11C1F5F4, (byte)barcode.Length);
        var enable = agreement.ParseWriteBarcodeEnableMsg(Req(Verified(agreement, Reply(0x11C1F4, 0xFF), CanMsgType.WriteBarcodeEnable)));
        Assert.True(enable.IsSuccess && enable.Data.Result);
        Assert.Equal(Dev, enable.Data.DeviceId);

        CanFrame[] write = agreement.CreateWriteBarcodeMsg(barcode).Data;
        // A write takes five frames on consecutive ids. The first four carry the ASCII text,
        // padded past its 14 bytes; the fifth frame's content is not checked here.
        Assert.Equal(new uint[] { 0x11C2F5F4, 0x11C3F5F4, 0x11C4F5F4, 0x11C5F5F4, 0x11C6F5F4 }, write.Select(f => f.Id));
        Assert.Equal(Encoding.ASCII.GetBytes(barcode), write.Take(4).SelectMany(f => f.Data.ToArray()).Take(barcode.Length));
        var written = agreement.ParseWriteBarcodeResultMsg(Req(Verified(agreement, Reply(0x11C6F4, 0xFF), CanMsgType.WriteBarcodeResult)));
        Assert.True(written.Data.Result);

        AssertRequest(agreement.CreateReadBarcodeMsg(Dev), 0x11CAF5F4, Dev);
        // This builds the reply stream: a length frame on 0x11CA, then the write frames' data
        // replayed on signatures 0x11CB to 0x11CF, each step adding 0x100 to the id.
        var frames = new[] { Reply(0x11CAF4, (byte)barcode.Length) }
            .Concat(write.Select((f, i) => Reply(0x11CBF4u + (uint)(i * 0x100), f.Data.ToArray())))
            .Select(f => Verified(agreement, f, CanMsgType.ReadBarcode))
            .ToArray();
        var read = agreement.ParseReadBarcodeMsg(Req(frames));
        Assert.True(read.IsSuccess && read.Data.Result);
        Assert.Equal(barcode, read.Data.Barcode);
        Assert.Equal(Dev, read.Data.DeviceId);

        // frames[2] is the second data frame. Flipping its lowest bit must fail the check, giving
        // Result false and a null Barcode instead of an exception.
        byte[] data = frames[2].Data.ToArray();
        data[0] ^= 0x01;
        frames[2] = Reply(0x11CCF4, data);
        var corrupted = agreement.ParseReadBarcodeMsg(Req(frames));
        Assert.False(corrupted.Data.Result);
        Assert.Null(corrupted.Data.Barcode);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void EncodingSingleVoltageAutoAndDebugMode(IMonitoringCanAgreement agreement)
    {
        // The request data is 0x01, the target id, 0x03, 0x01, padded with zeros to 8 bytes.
        AssertRequest(agreement.CreateExecuteSingleEncodingMsg(Dev), 0x1A90F5F4, 0x01, Dev, 0x03, 0x01, 0, 0, 0, 0);
        // The reply succeeds with status 0xFF and an echo of Dev in byte 1.
        var single = agreement.ParseExecuteSingleEncodingMsg(Req(Verified(agreement, Reply(0x1A90F4, 0xFF, Dev, 0, 0, 0, 0, 0, 0), CanMsgType.ExecuteSingleEncoding)));
        Assert.True(single.IsSuccess && single.Data.Result);
        Assert.Equal(Dev, single.Data.DeviceId);

        AssertRequest(agreement.CreateReadEncodingVoltageMsg(), 0x1A91F5F4, 0x00);
        // The two bytes combine high byte first: 0x10, 0x02 gives 0x1002, which is 4098.
        var voltage = agreement.ParseReadEncodingVoltageMsg(Req(Verified(agreement, Reply(0x1A91F4, 0x10, 0x02), CanMsgType.ReadEncodingVoltage)));
        Assert.Equal(0x1002, voltage.Data.VoltageValue);
        Assert.Equal(Dev, voltage.Data.DeviceId);
        // The parsed model is sent back with an EncodingId, so the request carries the voltage
        // bytes followed by that id.
        voltage.Data.EncodingId = Dev;
        AssertRequest(agreement.CreateExecuteVoltageEncodingMsg(voltage.Data), 0x1A92F5F4, 0x10, 0x02, Dev);
        var byVoltage = agreement.ParseExecuteVoltageEncodingMsg(Req(Verified(agreement, Reply(0x1A92F4, 0xFF, Dev), CanMsgType.ExecuteVoltageEncoding)));
        Assert.True(byVoltage.Data.Result);

        // The arguments 1, 8 appear in the frame as 8, 1, after the 0x02 command byte.
        AssertRequest(agreement.CreateAutoEncodingMsg(1, 8), 0x1A20F5F4, 0x02, 8, 1);
        // The reply bytes are status, count, start, end and success count; the frame is built
        // directly, so its low id byte is not Dev.
        var autoReply = CanFrame.Create(0x1A22F5F4, new byte[] { 0xFF, 8, 1, 8, 8 }, true);
        Assert.Equal(CanMsgType.AutoEncoding, agreement.VerifyMsgType(Req(autoReply)).Data.Type);
        var auto = agreement.ParseAutoEncodingMsg(Req(autoReply)).Data;
        Assert.True(auto.Result);
        Assert.Equal((8, 1, 8, 8), (auto.Count, auto.StartIndex, auto.EndIndex, auto.SuccessCount));
        // A success count of 7 out of 8 gives Result false even though the status is 0xFF.
        Assert.False(agreement.ParseAutoEncodingMsg(Req(CanFrame.Create(0x1A22F5F4, new byte[] { 0xFF, 8, 1, 8, 7 }, true))).Data.Result);

        AssertRequest(agreement.CreateEnterDebugModeMsg(true), 0x1A23F5F4, 0x01);
        AssertRequest(agreement.CreateEnterDebugModeMsg(false), 0x1A23F5F4, 0x00);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void DeviceInfoVersionTypeSensorsAndSelfCheck(IMonitoringCanAgreement agreement)
    {
        AssertRequest(agreement.CreateReadVersionMsg(), 0x11A8F5F4, 0x00);
        // The first three bytes become the dotted software version. The next three are zero-padded
        // to two digits each, after a "20" prefix, and the two parts are joined by an underscore.
        var version = agreement.ParseReadVersionMsg(Req(Verified(agreement, Reply(0x11A8F4, 1, 0, 9, 26, 3, 5, 0, 0), CanMsgType.ReadVersion)));
        Assert.Equal("1.0.9_20260305", version.Data.VersionComplete);
        Assert.Equal(Dev, version.Data.DeviceId);

        AssertRequest(agreement.CreateReadDeviceTypeMsg(), 0x11ACF5F4, 0x00);
        // The first byte selects the device type. The second byte selects the VOC algorithm and
        // the encoding type together: 1 gives One with Optocoupler, 0 gives Two with
        // VoltageDivider.
        var type = agreement.ParseReadDeviceTypeMsg(Req(Verified(agreement, Reply(0x11ACF4, 9, 1), CanMsgType.ReadDeviceType))).Data;
        Assert.Equal((DeviceTypes.EEM23_M03, VocAlgorithm.One, AutoEncodingTypes.Optocoupler, Dev), (type.DeviceType, type.VocAlgorithm, type.AutoEncodingType, type.DeviceId));
        // Parsing works without a VerifyMsgType call first.
        type = agreement.ParseReadDeviceTypeMsg(Req(Reply(0x11ACF4, 7, 0))).Data;
        Assert.Equal((DeviceTypes.ES01_M05, VocAlgorithm.Two, AutoEncodingTypes.VoltageDivider), (type.DeviceType, type.VocAlgorithm, type.AutoEncodingType));

        AssertRequest(agreement.CreateReadSensorInfoMsg(), 0x11ADF5F4, 0x00);
        // Six count bytes lead to counts for six sensor types, and every listed type must be
        // present in SensorInfo or the indexer throws.
        var sensors = agreement.ParseReadSensorInfoMsg(Req(Verified(agreement, Reply(0x11ADF4, 0x21, 0x10, 0x31, 0x00, 0x41, 0x10, 0x00, 0x00), CanMsgType.ReadSensorInfo))).Data;
        Assert.Equal(Dev, sensors.DeviceId);
        Assert.Equal(new[] { 2, 1, 4, 3, 0, 1 }, new[] { SensorTypes.Temperature, SensorTypes.Smoke, SensorTypes.Alcohol, SensorTypes.CO, SensorTypes.Hydrogen, SensorTypes.AirPressure }.Select(t => sensors.SensorInfo[t]));

        AssertRequest(agreement.CreateExecuteSelfCheckMsg(), 0x11A7F5F4, 0x00);
        // Bits 0 and 3 set give two faults, listed in bit order; any fault makes Result false.
        var faulty = agreement.ParseExecuteSelfCheckMsg(Req(Verified(agreement, Reply(0x11A7F4, 0b0000_1001, 0, 0, 0, 0, 0, 0, 0), CanMsgType.ExecuteSelfCheck))).Data;
        Assert.False(faulty.Result);
        Assert.Equal(new[] { "温度传感器故障", "一氧化碳传感器故障" }, faulty.SelfCheckResult);
        // An all-zero reply means a healthy device: Result is true and the fault list is empty.
        var healthy = agreement.ParseExecuteSelfCheckMsg(Req(Reply(0x11A7F4, 0, 0, 0, 0, 0, 0, 0, 0))).Data;
        Assert.True(healthy.Result);
        Assert.Empty(healthy.SelfCheckResult);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void SensorReadingsWithMoreThanOneSensorInAFrame(IMonitoringCanAgreement agreement)
    {
        SensorDataInfo Read(Func<AgreementRequest<SensorRequestModel>, AgreementResponse<SensorDataInfo>> parse, uint signature, CanMsgType type, VocAlgorithm algorithm = VocAlgorithm.One)
        {
            // With SensorCount 3, the raw values 0x1A0A = 6666, 0x0800 = 2048 and 0x0FFF = 4095
            // come from bytes 0 to 5, and the last two bytes are ignored.
            var frame = Verified(agreement, Reply(signature, 0x1A, 0x0A, 0x08, 0x00, 0x0F, 0xFF, 0, 0), type);
            var response = parse(Req(new SensorRequestModel { CanMsgInfo = frame, DeviceType = DeviceTypes.EEM18_Box, SensorCount = 3, VocAlgorithm = algorithm }));
            Assert.True(response.IsSuccess);
            // The parser must copy DeviceType and SensorCount from the request into the result.
            Assert.Equal((Dev, DeviceTypes.EEM18_Box, 3), (response.Data.DeviceId, response.Data.DeviceType, response.Data.SensorCount));
            return response.Data;
        }

        AssertRequest(agreement.CreateReadTemperatureMsg(), 0x11A1F5F4, 0x00);
        // All three values fit raw / 100 − 40: 6666 gives 26.66, 2048 gives −19.52 and 4095 gives
        // 0.95.
        Assert.Equal(new[] { 26.66, -19.52, 0.95 }, Read(agreement.ParseReadTemperatureMsg, 0x11A1F4, CanMsgType.ReadTemperature).SensorValues);
        AssertRequest(agreement.CreateReadSmokeMsg(), 0x11A2F5F4, 0x00);
        // Smoke, hydrogen and CO readings keep the raw values unscaled.
        Assert.Equal(new double[] { 6666, 2048, 4095 }, Read(agreement.ParseReadSmokeMsg, 0x11A2F4, CanMsgType.ReadSmoke).SensorValues);
        AssertRequest(agreement.CreateReadAlcoholMsg(), 0x11A3F5F4, 0x00);
        // Algorithm One fits raw × 5 / 4095 rounded to three decimals, so 6666 gives 8.139;
        // Algorithm Two uses 3.3 instead of 5, so 6666 gives 5.372.
        Assert.Equal(new[] { 8.139, 2.501, 5.0 }, Read(agreement.ParseReadAlcoholMsg, 0x11A3F4, CanMsgType.ReadAlcohol).SensorValues);
        Assert.Equal(new[] { 5.372, 1.65, 3.3 }, Read(agreement.ParseReadAlcoholMsg, 0x11A3F4, CanMsgType.ReadAlcohol, VocAlgorithm.Two).SensorValues);
        AssertRequest(agreement.CreateReadHydrogenMsg(), 0x11A4F5F4, 0x00);
        Assert.Equal(new double[] { 6666, 2048, 4095 }, Read(agreement.ParseReadHydrogenMsg, 0x11A4F4, CanMsgType.ReadHydrogen).SensorValues);
        AssertRequest(agreement.CreateReadCOMsg(), 0x11A5F5F4, 0x00);
        Assert.Equal(new double[] { 6666, 2048, 4095 }, Read(agreement.ParseReadCOMsg, 0x11A5F4, CanMsgType.ReadCO).SensorValues);
    }

    [Fact]
    public void TempHumidityOnTheCurrentProtocol()
    {
        // Only ZHMonitoringAgreement is used here, so this is a Fact rather than a theory over
        // both agreements.
        var agreement = new ZHMonitoringAgreement();
        AssertRequest(agreement.CreateReadTempHumidityMsg(), 0x11B2F5F4, 0x00);
        // Values are in tenths: 0x010B = 267 gives 26.7 °C and 0x023A = 570 gives 57.0 %.
        var reading = agreement.ParseReadTempHumidityMsg(Req(Verified(agreement, Reply(0x11B2F4, 0x01, 0x0B, 0x02, 0x3A, 0, 0, 0, 0), CanMsgType.ReadTempHumidity)));
        Assert.Equal((Dev, 26.7, 57.0), (reading.Data.DeviceId, reading.Data.Temperature, reading.Data.Humidity));
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void ActionsAndSettings(IMonitoringCanAgreement agreement)
    {
        // The valve start succeeds only when the reply echoes both request bytes, 0x01 and 0xFE;
        // losing either one fails.
        AssertRequest(agreement.CreateValveStartMsg(), 0x11A6F5F4, 0x01, 0xFE);
        Assert.True(agreement.ParseValveStartMsg(Req(Verified(agreement, Reply(0x11A6F4, 0x01, 0xFE, 0, 0, 0, 0, 0, 0), CanMsgType.ValveStart))).Data.Result);
        Assert.False(agreement.ParseValveStartMsg(Req(Reply(0x11A6F4, 0, 0, 0, 0, 0, 0, 0, 0))).Data.Result);
        Assert.False(agreement.ParseValveStartMsg(Req(Reply(0x11A6F4, 0x01, 0x00, 0, 0, 0, 0, 0, 0))).Data.Result);
        Assert.False(agreement.ParseValveStartMsg(Req(Reply(0x11A6F4, 0x00, 0xFE, 0, 0, 0, 0, 0, 0))).Data.Result);

        AssertRequest(agreement.CreateClearFaultMsg(), 0x11A9F5F4, 0x00);
        // An all-zero reply counts as a cleared fault.
        var cleared = agreement.ParseClearFaultMsg(Req(Verified(agreement, Reply(0x11A9F4, 0, 0, 0, 0, 0, 0, 0, 0), CanMsgType.ClearFault)));
        Assert.True(cleared.Data.Result);
        Assert.Equal(Dev, cleared.Data.DeviceId);

        AssertRequest(agreement.CreateReadCOSensitivityMsg(), 0x11B1F5F4, 0x01, 0x00);
        // Status 0xFF and the device echo come before the value bytes 4, 210, which give 4 × 256 +
        // 210 = 1234, read as 1.234.
        var coRead = agreement.ParseReadCOSensitivityMsg(Req(Verified(agreement, Reply(0x11B1F4, 0x01, 0xFF, Dev, 4, 210), CanMsgType.ReadCOSensitivity))).Data;
        Assert.Equal((true, Dev, 1.234), (coRead.Result, coRead.DeviceId, coRead.SensitivityValue));
        // Writing 1.234 encodes it back to 4, 210, so read and write use the same scale.
        AssertRequest(agreement.CreateWriteCOSensitivityMsg(Dev, 1.234), 0x11AAF5F4, 0x01, 0x00, Dev, 4, 210);
        var coWrite = agreement.ParseWriteCOSensitivityMsg(Req(Verified(agreement, Reply(0x11AAF4, 0x01, 0xFF, Dev, 4, 210), CanMsgType.WriteCOSensitivity))).Data;
        Assert.Equal((true, 1.234), (coWrite.Result, coWrite.SensitivityValue));
        // A status byte of 0x00 instead of 0xFF fails the write.
        Assert.False(agreement.ParseWriteCOSensitivityMsg(Req(Reply(0x11AAF4, 0x01, 0x00, Dev, 4, 210))).Data.Result);

        // Calibration ends its request with 0x01 and the reset ends with 0x00, both on the same id
        // after the channel byte.
        AssertRequest(agreement.CreateExecuteCOZeroCalibrationMsg(2), 0x11ABF5F4, 0x01, 2, 0x01);
        // Values are in thousandths: 0x01F4 = 500 gives 0.5 and 0x0258 = 600 gives 0.6.
        var zeroReply = Verified(agreement, Reply(0x11ABF4, 0x01, 0xFF, Dev, 0x01, 0xF4, 0x02, 0x58), CanMsgType.ExecuteCOZeroCalibration);
        var zero = agreement.ParseExecuteCOZeroCalibrationMsg(Req(zeroReply)).Data;
        Assert.Equal((true, Dev, 0.5, 0.6), (zero.Result, zero.DeviceId, zero.COValue, zero.ZeroVoltage));
        // Only ZHMonitoringAgreement has the reset methods; its reset parser reads the same reply
        // layout as calibration.
        if (agreement is ZHMonitoringAgreement current)
        {
            AssertRequest(current.CreateExecuteCOZeroResetMsg(2), 0x11ABF5F4, 0x01, 2, 0x00);
            var reset = current.ParseExecuteCOZeroResetMsg(Req(zeroReply)).Data;
            Assert.Equal((true, 0.5, 0.6), (reset.Result, reset.COValue, reset.ZeroVoltage));
        }

        AssertRequest(agreement.CreateReadSmokeSensitivityMsg(Dev), 0x11AEF5F4, 0x00, Dev);
        // The status 0xFF sits in byte 2, after the subcommand and the device echo; the smoke
        // value is 0x03E8 = 1000 and the sensitivity is 0x01F4 = 500, read as 0.5.
        var smokeRead = agreement.ParseReadSmokeSensitivityMsg(Req(Verified(agreement, Reply(0x11AEF4, 0x00, Dev, 0xFF, 0x03, 0xE8, 0x01, 0xF4, 0), CanMsgType.ReadSmokeSensitivity))).Data;
        Assert.Equal((true, Dev, 1000, 0.5), (smokeRead.Result, smokeRead.DeviceId, smokeRead.SmokeValue, smokeRead.SensitivityValue));
        // 1000 is written high byte first as 0x03, 0xE8, after the subcommand 0x01 and the device
        // id.
        AssertRequest(agreement.CreateWriteSmokeSensitivityMsg(Dev, 1000), 0x11AFF5F4, 0x01, Dev, 0x03, 0xE8);
        var smokeWrite = agreement.ParseWriteSmokeSensitivityMsg(Req(Verified(agreement, Reply(0x11AFF4, 0x01, Dev, 0xFF, 0x03, 0xE8, 0x01, 0xF4, 0), CanMsgType.WriteSmokeSensitivity))).Data;
        Assert.Equal((true, 1000), (smokeWrite.Result, smokeWrite.SmokeValue));
        Assert.False(agreement.ParseWriteSmokeSensitivityMsg(Req(Reply(0x11AFF4, 0x00, Dev, 0xFF, 0x03, 0xE8, 0x01, 0xF4, 0))).Data.Result);
        // Subcommand 0x02 restores the defaults, and the reply reports the smoke value 0x012C =
        // 300.
        AssertRequest(agreement.CreateSmokeSensitivityResetDefaultMsg(Dev), 0x11B0F5F4, 0x02, Dev);
        var smokeReset = agreement.ParseSmokeSensitivityResetDefaultMsg(Req(Verified(agreement, Reply(0x11B0F4, 0x02, Dev, 0xFF, 0x01, 0x2C, 0x01, 0xF4, 0), CanMsgType.SmokeSensitivityResetDefault))).Data;
        Assert.Equal((true, 300, 0.5), (smokeReset.Result, smokeReset.SmokeValue, smokeReset.SensitivityValue));
        Assert.False(agreement.ParseSmokeSensitivityResetDefaultMsg(Req(Reply(0x11B0F4, 0x02, Dev, 0x00, 0x01, 0x2C, 0x01, 0xF4, 0))).Data.Result);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void VerifyMsgTypeRefusesFramesItCannotClassify(IMonitoringCanAgreement agreement)
    {
        // A standard 11-bit frame and an extended id with an unknown prefix are both refused
        // before any signature lookup.
        Assert.Equal("消息ID类型不符合", agreement.VerifyMsgType(Req(CanFrame.Create(0x11A1F407, new byte[8], false))).Exception.Message);
        Assert.Equal("消息ID类型不符合", agreement.VerifyMsgType(Req(CanFrame.Create(0x0CA1F407, new byte[8], true))).Exception.Message);
        // A known signature with 2 data bytes fails, and the error states the expected length of
        // 8.
        var wrongLength = agreement.VerifyMsgType(Req(Reply(0x11A1F4, 0x1A, 0x0A)));
        Assert.False(wrongLength.IsSuccess);
        Assert.Contains("预期 8", wrongLength.Exception.Message);
        var ownRequest = agreement.CreateReadTemperatureMsg().Data;
        // The agreement's own request has signature 0x11A1F5, the upper 24 bits of its id, which
        // is not a known reply signature.
        Assert.Equal("未知的消息特征码: 11A1F5", agreement.VerifyMsgType(Req(ownRequest)).Exception.Message);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void ParsersReturnAnErrorForFramesTooShortForTheirOffsets(IMonitoringCanAgreement agreement)
    {
        // A 2-byte version reply gives IndexOutOfRangeException inside the response rather than
        // throwing.
        var shortVersion = agreement.ParseReadVersionMsg(Req(Reply(0x11A8F4, 1, 0)));
        Assert.False(shortVersion.IsSuccess);
        Assert.IsType<IndexOutOfRangeException>(shortVersion.Exception);
        // Five sensors would need 10 bytes from an 8-byte frame, so the parse fails.
        var tooManySensors = agreement.ParseReadTemperatureMsg(Req(new SensorRequestModel { CanMsgInfo = Reply(0x11A1F4, new byte[8]), SensorCount = 5 }));
        Assert.False(tooManySensors.IsSuccess);
        // A barcode read with the length frame but no data frames gives Result false, not an
        // exception.
        Assert.False(agreement.ParseReadBarcodeMsg(Req(new[] { Reply(0x11CAF4, 1) })).Data.Result);
    }

    [Theory]
    [MemberData(nameof(Agreements))]
    public void ADeviceIdEchoThatDiffersFromTheIdGivesAFailedResult(IMonitoringCanAgreement agreement)
    {
        const byte other = Dev + 1;
        // Every parser that checks a device echo fails when the echoed id differs from the one in
        // the frame id.
        Assert.False(agreement.ParseExecuteSingleEncodingMsg(Req(Reply(0x1A90F4, 0xFF, other, 0, 0, 0, 0, 0, 0))).Data.Result);
        Assert.False(agreement.ParseExecuteVoltageEncodingMsg(Req(Reply(0x1A92F4, 0xFF, other))).Data.Result);
        Assert.False(agreement.ParseReadCOSensitivityMsg(Req(Reply(0x11B1F4, 0x01, 0xFF, other, 4, 210))).Data.Result);
        Assert.False(agreement.ParseExecuteCOZeroCalibrationMsg(Req(Reply(0x11ABF4, 0x01, 0xFF, other, 0x01, 0xF4, 0x02, 0x58))).Data.Result);
        Assert.False(agreement.ParseReadSmokeSensitivityMsg(Req(Reply(0x11AEF4, 0x00, other, 0xFF, 0x03, 0xE8, 0x01, 0xF4, 0))).Data.Result);
    }
}
