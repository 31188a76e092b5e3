/*
 * Tests the wrapper's two entry points. A real collection must succeed and return a consistent
 * record. A copy of the wrapper's assembly, loaded in a context where every native library load
 * throws, must report that failure in its result.
 */
using System;
using System.Linq;
using System.Runtime.Loader;
using System.Text;
using System.Threading.Tasks;
using CTPDataCollectInvoke.Data;
using CTPDataCollectInvoke.Utility;
using Xunit;

namespace CTPDataCollectInvoke.Tests;

public class CTPDataCollectWrapperTests
{
    [Fact]
    public async Task GetInfoReturnsTheCollectedRecord() =>
        AssertCollected((GatherSystemInfoResultDto)await new CTPDataCollectWrapper().GetInfo(new object()));

    [Fact]
    public void CollectSystemInfoReturnsTheCollectedRecord() =>
        AssertCollected(new CTPDataCollectWrapper().CollectSystemInfo());

    [Fact]
    public async Task UnreachableCollectorIsReportedNotRaised()
    {
        // Loading a separate copy into NoCollectorContext routes that copy's native library loads
        // through the LoadUnmanagedDll override below.
        var copy = new NoCollectorContext().LoadFromAssemblyPath(typeof(CTPDataCollectWrapper).Assembly.Location);
        // dynamic is needed because the copy's types differ from the test's own
        // GatherSystemInfoResultDto, so a cast would fail.
        dynamic wrapper = Activator.CreateInstance(copy.GetType(typeof(CTPDataCollectWrapper).FullName));
        foreach (var result in new[] { await wrapper.GetInfo(new object()), wrapper.CollectSystemInfo() })
        {
            Assert.False(result.IsOk);
            Assert.Equal(NoCollectorContext.Message, result.ErrorMessage);
            Assert.Null(result.SystemInfo);
        }
    }

    private static void AssertCollected(GatherSystemInfoResultDto result)
    {
        Assert.True(result.IsOk);
        Assert.Contains(Environment.MachineName, result.SystemInfo);
        // SystemInfoLength counts UTF-8 bytes, not chars.
        Assert.Equal(Encoding.UTF8.GetByteCount(result.SystemInfo), result.SystemInfoLength);
        // ReplacedZeroPositionInfo holds comma-separated indexes, such as "3,10", and each index
        // must point at '|' in SystemInfo.
        var positions = result.ReplacedZeroPositionInfo.Split(',').Select(int.Parse).ToList();
        Assert.NotEmpty(positions);
        Assert.All(positions, position => Assert.Equal('|', result.SystemInfo[position]));
    }

    private class NoCollectorContext : AssemblyLoadContext
    {
        public const string Message = "The collector is unreachable in this test.";

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName) => throw new DllNotFoundException(Message);
    }
}
