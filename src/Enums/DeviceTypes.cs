namespace SyneZo.Agreement.Enums;

/// <summary>
/// 设备类型
/// <para>
/// 需要注意的是，设备类型用以表达同一串口下的具体设备型号
/// </para>
/// </summary>
public enum DeviceTypes
{
    /// <summary>
    /// EEM07-M01
    /// </summary>
    EEM07_M01,
    /// <summary>
    /// EEM07-M05
    /// </summary>
    EEM07_M05,
    /// <summary>
    /// EEM16-M03
    /// </summary>
    EEM16_M03,
    /// <summary>
    /// EEM18-Box
    /// </summary>
    EEM18_Box,
    /// <summary>
    /// EEM18-M12
    /// </summary>
    EEM18_M12,
    /// <summary>
    /// EEM23-M01
    /// </summary>
    EEM23_M01,
    /// <summary>
    /// EEM23-M03
    /// </summary>
    EEM23_M03,
    /// <summary>
    /// ES01-外置
    /// </summary>
    ES01_External,
    /// <summary>
    /// ES01-M05
    /// </summary>
    ES01_M05,
    /// <summary>
    /// ES01-外置-动环
    /// <para>② 所有的数据传递方式与ES01-外置一致，支持原有微交换机的各种协议</para>
    /// <para>③ 温度传感器的数据上传格式从16进制增加了“摄氏度”的单位标识以区分</para>
    /// </summary>
    ES01_External_ALDETOR,
    /// <summary>
    /// ES01-M05V1
    /// </summary>
    EEM22_M01,
}
