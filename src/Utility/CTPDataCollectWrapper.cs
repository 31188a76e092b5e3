/*
 * Queries a native library for a system-information string and packages the outcome as a
 * GatherSystemInfoResultDto. GetInfo and CollectSystemInfo run the same steps. They allocate
 * fixed-capacity ANSI buffers, call GetSystemInfo2 with a length passed by reference, then copy
 * both buffers, the length and a zero-means-success status into the result. Any exception from the
 * call, such as a missing DLL or entry point, becomes a failed result carrying only its message.
 * No state is shared, so the methods may be called in any order.
 */
using Microsoft.Win32; 
using System; 
using System.Runtime.InteropServices; 
using System.Text;
using System.Threading.Tasks;
using CTPDataCollectInvoke.Data; 

namespace CTPDataCollectInvoke.Utility;


public class CTPDataCollectWrapper
{
    /// <summary>
    /// StringBuilder arguments are marshalled as writable ANSI character buffers, and the int
    /// return value is the native status code.
    /// </summary>
    [DllImport("CTPDataCollectWrapper.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetSystemInfo(StringBuilder pSystemInfo, ref int nLen);

    [DllImport("CTPDataCollectWrapper.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetSystemInfo2(StringBuilder pSystemInfo, ref int nLen, StringBuilder replacedZeroInfo);
    
    /// <summary>
    /// payload is never read; the work runs synchronously, and Task.FromResult only wraps the
    /// finished DTO.
    /// </summary>
    public async Task<object?> GetInfo(object payload)
    {
        try
        {
            var nLen = 0;
            // Capacity caps how many characters the native call may write; nLen starts at 0 and is
            // reported as whatever the call leaves in it.
            var systemInfo = new StringBuilder("", 344);
            var replacedZeroInfo = new StringBuilder("", 1000); 
            var result = GetSystemInfo2(systemInfo, ref nLen, replacedZeroInfo); 

            return await Task.FromResult(new GatherSystemInfoResultDto()
            {
                IsOk = result == 0,
                SystemInfo = systemInfo.ToString(),
                SystemInfoLength = nLen,
                ReplacedZeroPositionInfo = replacedZeroInfo.ToString()
            });
        }
        catch (Exception e)
        {
            return await Task.FromResult(new GatherSystemInfoResultDto()
            {
                IsOk = false,
                ErrorMessage = e.Message
            });
        }
    }

    public GatherSystemInfoResultDto CollectSystemInfo()
    {
        try
        {
            var nLen = 0;
            var systemInfo = new StringBuilder("", 344);
            var replacedZeroInfo = new StringBuilder("", 1000);
            var result = GetSystemInfo2(systemInfo, ref nLen, replacedZeroInfo);

            return new GatherSystemInfoResultDto()
            {
                IsOk = result == 0,
                SystemInfo = systemInfo.ToString(),
                SystemInfoLength = nLen,
                ReplacedZeroPositionInfo = replacedZeroInfo.ToString()
            };
        }
        catch (Exception e)
        {
            return new GatherSystemInfoResultDto()
            {
                IsOk = false,
                ErrorMessage = e.Message
            };
        }
    }
    
    #region Sub procedure

    private string ConvertGbkToUtf8(string gbkString)
    {
        // On .NET Core and later, GBK resolves only after a code-pages encoding provider is
        // registered; otherwise GetEncoding throws.
        var gbkEncoding = Encoding.GetEncoding("GBK");
        var utf8Encoding = Encoding.UTF8;

        var gbkBytes = gbkEncoding.GetBytes(gbkString);
        var utf8Bytes = Encoding.Convert(gbkEncoding, utf8Encoding, gbkBytes);

        return utf8Encoding.GetString(utf8Bytes);
    }
    
    #endregion
}
