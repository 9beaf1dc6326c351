using System;

/// <summary>
/// 取时区时间
/// </summary>
public class ClsGetNow
{
    /// <summary>
    /// 按时区(与UTC相差的小时数)取当前时间
    /// </summary>
    /// <param name="vTimeZone"></param>
    public static DateTime GetNowTimeZone(string vTimeZone)
    {
        return DateTime.UtcNow.AddHours(double.Parse(vTimeZone));
    }
}
