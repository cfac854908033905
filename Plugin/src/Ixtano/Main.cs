using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.Ixtano
{
    /// <summary>
    /// The plugin's module: while running, logs each changed order.
    /// </summary>
    public static class Main
    {
        private static bool running;

        /// <summary>
        /// Subscribes to the host's order changes and pushes the subscription onto the caller's stack.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            running = true;
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(order =>
            {
                if (running)
                {
                    Log.Information("Order {Number} changed: {Status}", order.Number, order.Status);
                }
            }));
        }

        public static void Stop()
        {
            running = false;
            Log.Information("Main stopped.");
        }
    }
}
