/*
 * Holds one native system-info query result: success flag, text and length, zero-position details,
 * or an error.
 */
namespace CTPDataCollectInvoke.Data;

public class GatherSystemInfoResultDto
{
    public bool IsOk { get; set; }
    public string SystemInfo { get; set; }
    public int SystemInfoLength { get; set; }
    public string ReplacedZeroPositionInfo { get; set; }
    public string ErrorMessage { get; set; }
}
