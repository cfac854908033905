/*
 * Drives the plug-in through the example Host, which writes each host log call as a prefixed line
 * into one shared StringWriter, so the tests assert on that text. Host subclasses make one host
 * call throw, covering three cases: a host that is not ready, a failing device detail, and a
 * released COM object at unload. The tests check which lines get logged and whether the order
 * subscription is attached or released.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Plugin.Extension;
using Resto.Front.Api;
using Serilog;
using Xunit;

public class PluginTests
{
    private readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Trims the final newline before splitting, so Last() gives the last written line rather than
    /// an empty string. A message with an exception spans two lines here, because Host.Error joins
    /// them with a newline.
    /// </summary>
    private string[] Lines => log.ToString().TrimEnd().Split(Environment.NewLine);

    private class NotReadyHost(TextWriter log) : Host(log, "Bar 1", "Cafe Central", "D-01")
    {
        public override Guid GetHostAgentId() => throw new InvalidOperationException("Host not ready");
    }

    private class NoDeliverySettingsHost(TextWriter log) : Host(log, "Bar 1", "Cafe Central", "D-01")
    {
        public override object GetHostDeliverySettings() => throw new InvalidOperationException("No delivery settings");
    }

    /// <summary>
    /// Subscribing succeeds, but disposing the subscription throws InvalidComObjectException, as
    /// when the host's COM object is already released.
    /// </summary>
    private class ComGoneHost(TextWriter log) : Host(log, "Bar 1", "Cafe Central", "D-01")
    {
        public override IObservable<Order> OrderChanged =>
            Observable.Create<Order>(observer => () => throw new InvalidComObjectException("COM object released"));
    }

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
        // With no observers left, disposing the plug-in must have disposed the order subscription.
        Assert.False(host.Orders.HasObservers);
        Assert.Equal("INFO Plugin stopped.", Lines.Last());
    }

    [Fact]
    public void SinkWritesEachLevelToItsHostLogCall()
    {
        PluginContext.Log = new Host(log);
        // Verbose lets the Debug event pass the logger's level filter, so the test can check which
        // host call the sink uses for it.
        using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger())
        {
            logger.Error(new InvalidOperationException("broken"), "error with exception");
            logger.Error("plain error");
            logger.Information("information");
            logger.Fatal(new InvalidOperationException("fatal broken"), "fatal");
            logger.Debug("debug");
        }

        // Fatal goes through Error just as Error does, and Debug goes through Warn. An exception
        // follows its message on a separate line.
        Assert.Equal(new[]
        {
            "ERROR error with exception", "System.InvalidOperationException: broken",
            "ERROR plain error",
            "INFO information",
            "ERROR fatal", "System.InvalidOperationException: fatal broken",
            "WARN debug"
        }, Lines);
    }

    [Fact]
    public void LoadWhenHostNotReady_LogsErrorAndDoesNotStartModule()
    {
        var host = new NotReadyHost(log);
        host.Load();

        // When GetHostAgentId throws during load, its message is logged and no order subscription
        // is made.
        Assert.Contains("ERROR Host not ready", Lines);
        Assert.False(host.Orders.HasObservers);
    }

    [Fact]
    public void LoadWhenDeviceDetailFails_LogsErrorAndKeepsModuleStarted()
    {
        var host = new NoDeliverySettingsHost(log);
        using (host.Load())
        {
            // A failing delivery settings call is logged, but the order subscription still stands,
            // unlike the agent id case.
            Assert.Contains("ERROR No delivery settings", Lines);
            Assert.True(host.Orders.HasObservers);
        }
    }

    [Fact]
    public void UnloadWhenReleaseThrowsInvalidComObject_LogsNoErrorAndStops()
    {
        // Releasing the subscription throws here, yet no ERROR line may appear, and unload must
        // still write its stop message last.
        new ComGoneHost(log).Load().Dispose();

        Assert.DoesNotContain("ERROR", log.ToString());
        Assert.Equal("INFO Plugin stopped.", Lines.Last());
    }
}
