/*
 * Stages of an S19 file write, numbered from zero with None first.
 */
namespace SyneZo.Agreement.Enums;

public enum S19FileWriteTypes
{
    None,
    EnterDebugMode,
    ChipUnlock,
    StartBootloader,
    SwitchWriteMode,
    WriteData,
    WriteDataEnd,
    EndBootloader
}
