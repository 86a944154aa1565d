/*
 * Flashes .bin and .s19 files into a SimulatedCanNode, then checks what the node stored, which bit
 * rates it was switched to, which frames it received and what progress the loader reported. Each
 * test writes its firmware into its own temporary directory, which Dispose deletes. Connect makes
 * the node the loader's channel, routes the node's replies into ProcessCanMessage and collects
 * progress values into _progress. The failure test reuses one loader after a failed run to show
 * that a cancelled token is reported in the response rather than thrown.
 */
using CanLink.Core;
using SyneZo.Agreement.Agreements;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using Stubs;

namespace SyneZo.Agreement.Tests;

/// <summary>
/// CanBootloaderBin and CanBootloaderS19 flashing the simulated node from stubs/, wired as a caller
/// does: the node is the bootloader's channel and hands its replies to ProcessCanMessage.
/// </summary>
public class BootloaderTests : IDisposable
{
    /// <summary>
    /// With ids that pack decimal digits into hex nibbles, node 123 sending command 3 is id 0x1233;
    /// any other address is ignored by the node.
    /// </summary>
    private const uint Node = 123;

    /// <summary>
    /// Four S-records joined by newlines. The S19 test expects the node to store every record after
    /// the first, and the failure test edits the checksum of the third.
    /// </summary>
    private const string S19File = "S00F000068656C6C6F202020202000003C\nS11F00007C0802A6900100049421FFF07C6C1B787C8C23783C6000003863000026\nS11F001C4BFFFFE5398000007D83637880010014382100107C0803A64E800020E9\nS9030000FC";

    /// <summary>
    /// xUnit creates a new instance for every test, so the directory and the progress list are
    /// never shared between tests.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
    private readonly List<double> _progress = new List<double>();

    public void Dispose() => Directory.Delete(_dir, true);

    private (SimulatedCanNode Node, ICanBootloader Loader) Connect(Func<ICanChannel, ICanBootloader> create)
    {
        var node = new SimulatedCanNode(Node);
        var loader = create(node);
        // Without this the node has nowhere to send its replies and the loader never sees them.
        node.Receiver = loader.ProcessCanMessage;
        loader.ProgressEvent = (channel, progress) => _progress.Add(progress);
        return (node, loader);
    }

    private string WriteFile(string name, string text = null, byte[] bytes = null)
    {
        string path = Path.Combine(_dir, name);
        if (text != null) File.WriteAllText(path, text);
        else File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public async Task BinFileIsFlashedBlockByBlockAndTheApplicationRunsAgain()
    {
        // A varying byte pattern means that a block stored at the wrong index, or one that is
        // missing, changes the image and fails the comparison.
        byte[] firmware = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
        var (node, loader) = Connect(channel => new CanBootloaderBin(channel));

        var response = await loader.CanBootloader(new BootloaderConfigModel { SelFirmwareFilePath = WriteFile("app.bin", bytes: firmware), WriteDeviceNode = Node });

        Assert.True(response.IsSuccess, response.Exception?.Message);
        Assert.Equal(firmware, node.Image);
        Assert.True(node.IsApplicationRunning);
        // The 25.6-point steps match 256 bytes of the 1000-byte file, with the last 232 bytes
        // reaching 100; 100 is reported a second time after that.
        Assert.Equal(new[] { 25.6, 51.2, 76.8, 100, 100 }, _progress);
    }

    [Fact]
    public async Task BinOverwriteSwitchesBaudRatesInConfigOrderAndSendsTheStopMessage()
    {
        // The stop frame is arbitrary test data; only its id and bytes are compared afterwards.
        var stop = CanFrame.Create(0x18FF50E5, new byte[] { 0x01, 0x02 }, true);
        var (node, loader) = Connect(channel => new CanBootloaderBin(channel));

        var response = await loader.CanBootloader(new BootloaderConfigModel
        {
            SelFirmwareFilePath = WriteFile("app.bin", bytes: new byte[300]),
            WriteDeviceNode = Node,
            IsOverwrite = true,
            OverwriteMsg = stop,
            StopProgramCheckDelay = 10,
            IsWriteStartToggle = true,
            WriteStartToggleBaudRate = CanBaudRate.Kbps250,
            WriteBaudRate = CanBaudRate.Mbps1,
            IsStopProgramCheck = true,
            IsWriteEndToggle = true,
            WriteEndToggleBaudRate = CanBaudRate.Kbps125,
        });

        Assert.True(response.IsSuccess, response.Exception?.Message);
        // Bit rates must follow this order: the start toggle, then the write rate, then the end
        // toggle.
        Assert.Equal(new[] { CanBaudRate.Kbps250, CanBaudRate.Mbps1, CanBaudRate.Kbps125 }, node.BaudRates);
        // The stop message must reach the node exactly twice, with the same id and bytes.
        Assert.Equal(2, node.Received.Count(f => f.Id == stop.Id && f.Data.Span.SequenceEqual(stop.Data.Span)));
        Assert.Equal(new byte[300], node.Image);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task S19FileIsFlashedRecordByRecord(bool isHighSpeed)
    {
        var (node, loader) = Connect(channel => new CanBootloaderS19(channel));

        // No WriteDeviceNode is set, because the S19 exchange uses fixed ids rather than node
        // addresses; both speed settings must produce the same records.
        var response = await loader.CanBootloader(new BootloaderConfigModel { SelFirmwareFilePath = WriteFile("app.s19", S19File), IsHighSpeed = isHighSpeed });

        Assert.True(response.IsSuccess, response.Exception?.Message);
        Assert.Equal(S19File.Split('\n').Skip(1), node.S19Records);
        Assert.Equal(100, _progress.Last());
    }

    [Fact]
    public async Task FlashingReportsAMissingNodeAMissingFileACancelledTokenAndAnUnconfirmedRecord()
    {
        string bin = WriteFile("app.bin", bytes: new byte[10]);
        var config = new BootloaderConfigModel { SelFirmwareFilePath = bin, WriteDeviceNode = Node + 1 };
        // Node 124 gets no reply because the node only answers its own address, and the error
        // names the address in decimal.
        var noNode = await Connect(channel => new CanBootloaderBin(channel)).Loader.CanBootloader(config);
        Assert.Equal("未发现节点: 124", noNode.Exception.Message);

        config = new BootloaderConfigModel { SelFirmwareFilePath = Path.Combine(_dir, "missing.bin"), WriteDeviceNode = Node };
        var (node, loader) = Connect(channel => new CanBootloaderBin(channel));
        var noFile = await loader.CanBootloader(config);
        // A missing file comes back as FileNotFoundException inside the response, and no block
        // reaches the node.
        Assert.IsType<FileNotFoundException>(noFile.Exception);
        Assert.Empty(node.Image);

        // The same loader is reused after the failed run; an already-cancelled token must give an
        // OperationCanceledException and the cancellation message.
        var cancelled = await loader.CanBootloader(new BootloaderConfigModel { SelFirmwareFilePath = bin, WriteDeviceNode = Node }, new CancellationToken(true));
        Assert.IsAssignableFrom<OperationCanceledException>(cancelled.Exception);
        Assert.Equal("固件写入任务被取消", cancelled.Message);

        // Lowering the last checksum byte makes the third record's byte sum miss 0xFF. The node
        // then neither stores it nor replies, the loader reports that ending the data write
        // failed, and only the record before it is kept.
        string badChecksum = WriteFile("bad.s19", S19File.Replace("0020E9", "0020E8"));
        (node, loader) = Connect(channel => new CanBootloaderS19(channel));
        var unconfirmed = await loader.CanBootloader(new BootloaderConfigModel { SelFirmwareFilePath = badChecksum });
        Assert.Equal("数据写入结束失败", unconfirmed.Exception.Message);
        Assert.Single(node.S19Records);
    }
}
