using System.Text;
using CanLink.Core;
using SyneZo.Agreement.Agreements;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Tests;

/// <summary>
/// ZHMonitoringAgreement and ZHMonitoringAgreement_1_0_9, used as a caller does: create a request,
/// classify the device's reply with VerifyMsgType, then parse it.
/// </summary>
public class CurrentProtocolTests
{
    private const byte Dev = 7;

    public static TheoryData<IMonitoringCanAgreement> Agreements => new() { new ZHMonitoringAgreement(), new ZHMonitoringAgreement_1_0_9() };

    private static AgreementRequest<T> Req<T>(T data) => new() { RequestData = data };

    /// <summary>A reply from device <see cref="Dev"/>: the signature in the upper 24 bits of the id.</summary>
    private static CanFrame Reply(uint signature, params byte[] data) => CanFrame.Create((signature << 8) | Dev, data, true);

    private static void AssertRequest(AgreementResponse<CanFrame> request, uint id, params byte[] data)
    {
        Assert.True(request.IsSuccess);
        Assert.True(request.Data.IsExtended);
        Assert.Equal(id, request.Data.Id);
        Assert.Equal(data, request.Data.Data.ToArray());
    }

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
        AssertRequest(agreement.CreateWriteBarcodeLenMsg((byte)barcode.Length), 0x11C1F5F4, (byte)barcode.Length);
        var enable = agreement.ParseWriteBarcodeEnableMsg(Req(Verified(agreement, Reply(0x11C1F4, 0xFF), CanMsgType.WriteBarcodeEnable)));
        Assert.True(enable.IsSuccess && enable.Data.Result);
        Assert.Equal(Dev, enable.Data.DeviceId);

        CanFrame[] write = agreement.CreateWriteBarcodeMsg(barcode).Data;
        Assert.Equal(new uint[] { 0x11C2F5F4, 0x11C3F5F4, 0x11C4F5F4, 0x11C5F5F4, 0x11C6F5F4 }, write.Select(f => f.Id));
        Assert.Equal(Encoding.ASCII.GetBytes(barcode), write.Take(4).SelectMany(f => f.Data.ToArray()).Take(barcode.Length));
        var written = agreement.ParseWriteBarcodeResultMsg(Req(Verified(agreement, Reply(0x11C6F4, 0xFF), CanMsgType.WriteBarcodeResult)));
        Assert.True(written.Data.Result);

        AssertRequest(agreement.CreateReadBarcodeMsg(Dev), 0x11CAF5F4, Dev);
        var frames = new[] { Reply(0x11CAF4, (byte)barcode.Length) }
            .Concat(write.Select((f, i) => Reply(0x11CBF4u + (uint)(i * 0x100), f.Data.ToArray())))
            .Select(f => Verified(agreement, f, CanMsgType.ReadBarcode))
            .ToArray();
        var read = agreement.ParseReadBarcodeMsg(Req(frames));
        Assert.True(read.IsSuccess && read.Data.Result);
        Assert.Equal(barcode, read.Data.Barcode);
        Assert.Equal(Dev, read.Data.DeviceId);

        byte[] data = frames[2].Data.ToArray();
        data[0] ^= 0x01;
        frames[2] = Reply(0x11CCF4, data);
        var corrupted = agreement.ParseReadBarcodeMsg(Req(frames));
        Assert.False(corrupted.Data.Result);
        Assert.Null(corrupted.Data.Barcode);
    }
}
