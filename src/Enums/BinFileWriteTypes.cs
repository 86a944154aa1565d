/*
 * Steps of a binary file write; None is zero, the default value.
 */
namespace SyneZo.Agreement.Enums;

public enum BinFileWriteTypes
{
    None,
    DataOverwrite,
    NodeScan,
    DataWriteOpen,
    DataErase,
    DataWriteStart,
    DataWriteVerify,
    DataWriteClose
}
