using System;
using System.IO;
using System.Linq;
using Resto.Front.Api;
using Xunit;

public class PluginTests
{
    private readonly StringWriter log = new StringWriter();

    private string LastLine => log.ToString().TrimEnd().Split(Environment.NewLine).Last();

    [Fact]
    public void LoadLogsDeviceAndOrderChanges_UnloadReleasesSubscription()
    {
        var host = new Host(log, "Bar 1", "Cafe Central", "D-01");
        var plugin = host.Load();
        host.Orders.OnNext(new Order(7, "Closed"));

        Assert.Contains("WARN Start project", log.ToString());
        Assert.Contains("Name: \"Bar 1\"", log.ToString());
        Assert.Contains("Name: \"Cafe Central\"", log.ToString());
        Assert.Contains("INFO Order 7 changed: \"Closed\"", log.ToString());

        plugin.Dispose();
        Assert.False(host.Orders.HasObservers);
        Assert.Equal("INFO Plugin stopped.", LastLine);
    }
}
