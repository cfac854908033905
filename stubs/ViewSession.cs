// Stand-in for the receipt-log viewer module (Awesome.Iiko.ViewSession), which no registry serves:
// it only loads and unloads the module and writes each to the host log.
using Resto.Front.Api;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            PluginContext.Log.Info("ViewSession loaded.");
        }

        public static void Shutdown()
        {
            PluginContext.Log.Info("ViewSession unloaded.");
        }
    }
}
