// Stand-in for the point-of-sale host's plug-in API (Resto.Front.Api), which no registry serves:
// only the members the plug-in calls. The host sets PluginContext's services before it creates the plug-in.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public sealed record Terminal(Guid Id, string Name);

    public sealed record Restaurant(string Name, string DepartmentCode);

    public sealed record Order(int Number, string Status);

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        Restaurant GetHostRestaurant();
        object GetHostDeliverySettings();
        Guid GetHostAgentId();
        object GetHostTerminalPointsOfSale();
        object GetHostTerminalSettings();
        object GetHostTerminalsGroup();
        object GetDeliverySection();
    }

    public interface INotificationService
    {
        IObservable<Order> OrderChanged { get; }
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
