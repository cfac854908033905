using Resto.Front.Api;

namespace Plugin.Ixtano
{
    /// <summary>
    /// Holds what the module takes from the host; initialized after the logger is set up.
    /// </summary>
    public static class PluginContext
    {
        public static INotificationService Notifications { get; private set; }

        public static void Initialize()
        {
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
