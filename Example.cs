#:project src
#:property PublishAot=false
// The start: does the host's part, calling GetInfo as a host process would, then CollectSystemInfo directly.
using System.Text.Json;
using CTPDataCollectInvoke.Utility;

var wrapper = new CTPDataCollectWrapper();
Console.WriteLine(JsonSerializer.Serialize(await wrapper.GetInfo(new { })));
Console.WriteLine(JsonSerializer.Serialize(wrapper.CollectSystemInfo()));
