/*
 * Starts and stops the plugin inside the iiko Front host. The constructor creates a shared stack
 * of subscriptions, sets up Serilog with Sentry and iiko sinks, starts the check-log viewer and
 * the main logic, then logs a snapshot of the host terminal. Dispose undoes this in reverse: it
 * stops the main logic, disposes the collected subscriptions, shuts down the viewer and flushes
 * Serilog. Every startup and shutdown step catches its own exceptions and writes them to the host
 * log, so one failure does not crash the host.
 */
using System;
using Awesome.Iiko.ViewSession;
using Plugin.Ixtano;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Events;
using Sentry;
using Sentry.Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RestoPluginLicense = Resto.Front.Api.Attributes.PluginLicenseModuleIdAttribute;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    /// <summary>
    /// Представляет точку входа плагина.
    /// </summary>
    /// <remarks>
    /// Класс и все его члены должны быть <see langword="public"/>, плагин должен содержать ровно один такой класс.
    /// </remarks>
    [RestoPluginLicense(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Filled by Main.Run and emptied by Dispose; as a stack, subscriptions are released in the
        /// reverse order they were added.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EntryPoint"/>.
        /// </summary>
        /// <remarks>
        /// Конструктор должен содержать минимальную логику (например, подписки на события), и не должен выполнять длительные действия.
        /// </remarks>
        public EntryPoint()
        {
            // Created before the try block so Dispose always finds a valid, possibly empty, stack
            // even when startup throws.
            subscriptions = new Stack<IDisposable>();
            
            try
            {
                // Runs first so that the Serilog logger exists before later steps write to it.
                InitializeComponents();

                // Загрузка модуля просмотра лога чека
                ViewSession.Initialize();
                
                // Main pushes its disposables onto the shared stack so that Dispose can release
                // them.
                Main.Run(subscriptions);
                ShowCashRegisterData();
            }
            catch (Exception ex)
            {
                // Uses the host log instead of Serilog, because the failure may have happened
                // before Serilog was configured.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }
        
        private void ShowCashRegisterData()
        {
            try
            {
                // Logged at Warning level, which meets the Sentry MinimumEventLevel set below, so
                // this startup message is sent as a Sentry event and not only as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType);
                
                // Every host query sits in the same try block, so any failure here skips the whole
                // device report but is still logged.
                var terminal = PluginContext.Operations.GetHostTerminal();
                var restaurant = PluginContext.Operations.GetHostRestaurant();
                var deliverySettings = PluginContext.Operations.GetHostDeliverySettings();
                var hostAgentId = PluginContext.Operations.GetHostAgentId();
                var pointOfSales = PluginContext.Operations.GetHostTerminalPointsOfSale();
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
                var restaurantSection = PluginContext.Operations.GetDeliverySection();
                Log.Warning(
                    "Информация об устрйостве:\n" +
                    " Terminal: {@Terminal}\n" +
                    " Restaurant: {@Restaurant}\n" +
                    " DeliverySettings: {@DeliverySettings}\n" +
                    " HostAgentId: {HostAgentId}\n" +
                    " PointOfSales: {@PointOfSales}\n" +
                    " HostTerminalSettings: {@HostTerminalSettings}\n" +
                    " TerminalsGroup: {@TerminalsGroup}\n" +
                    " RestaurantSection: {@RestaurantSection}",
                    terminal,
                    restaurant,
                    deliverySettings,
                    hostAgentId,
                    pointOfSales,
                    hostTerminalSettings,
                    terminalsGroup,
                    restaurantSection
                );
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            Plugin.Ixtano.PluginContext.Initialize();
        }

        /// <summary>
        /// Настройка логгера Serilog для Iiko
        /// </summary>
        private static void InitializeLogger()
        {
            // Enriches each event with the same project values that SentryConfiguration also adds
            // as Sentry tags.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(SentryConfiguration)
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Called by the Sentry sink to fill in its options; environment and release come from the
        /// same constants used for enrichment.
        /// </summary>
        private static void SentryConfiguration(SentrySerilogOptions item)
        {
            // A placeholder DSN: events are sent to the address it names.
            item.Dsn = "https://00000000000000000000000000000000@sentry.example/1";
            item.SendDefaultPii = true;
            item.StackTraceMode = StackTraceMode.Enhanced;
            item.MaxBreadcrumbs = 300;
            item.Environment = Consts.ReleaseType;
            item.Release = Consts.ReleaseVersion;
            // Events at Information level or higher are kept as breadcrumbs, up to 300 of them.
            // Only Warning and higher are sent as Sentry events.
            item.MinimumBreadcrumbLevel = LogEventLevel.Information;
            item.MinimumEventLevel = LogEventLevel.Warning;
            item.DefaultTags.Add("ProjectName", Consts.ProjectName);
            item.DefaultTags.Add("SourceName", Consts.SourceName);
            item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
            item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
            AddIikoTags(item);
        }
        
        /// <summary>
        /// Tags must be strings, so the agent id and terminal id are converted with ToString. Each
        /// key is added once, because adding a duplicate key would throw.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var hostAgentId = PluginContext.Operations.GetHostAgentId();
            item.DefaultTags.Add("HostAgentId", hostAgentId.ToString());
            
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }


        /// <summary>
        /// Освобождает ресурсы, используемые плагином.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Stops the main logic before its subscriptions are disposed. An
                // InvalidComObjectException is ignored here and not logged.
                Main.Stop();
            }
            catch (InvalidComObjectException) //System.Runtime.InteropServices.InvalidComObjectException: QueryInterface for interface IExtVersionProvider failed.
            {
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // отписываемся от событий
            while (subscriptions.Any())
            {
                // Each disposal has its own try block, so one failing subscription does not block
                // the rest. The stack still shrinks because Pop runs before Dispose.
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException) //System.Runtime.InteropServices.InvalidComObjectException: QueryInterface for interface IExtVersionProvider failed.
                {
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }

            // Выгрузка модуля просмотра лога чека
            try
            {
                // Shut down after the subscriptions are released, which is the reverse of the
                // startup order.
                ViewSession.Shutdown();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Flushes the Serilog sinks, including Sentry, and resets the static logger, so any
            // later Serilog calls are dropped.
            Log.CloseAndFlush();
            // Written through the host log because Serilog has already been closed.
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
