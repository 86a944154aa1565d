namespace SyneZo.Agreement.Models;

/// <summary>
/// 读取条码结果
/// </summary>
public class ReadBarcodeInfo : ResultDeviceModel
{
    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }
}
