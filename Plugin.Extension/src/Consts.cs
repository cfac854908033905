/*
 * Holds compile-time settings for the plugin: license module id, user PIN, error-reporting and log
 * endpoints, plus release and naming strings.
 */
namespace Plugin.Extension
{
  public static class Consts
  {
    public const int PluginLicenseModuleId = 0;
    public const string IikoUserPin = "<IIKO_USER_PIN>";

    public const string SentryDsn = "https://<SENTRY_KEY>@sentry.example/49";
    public const string ElkUrl = "https://crm4rest.elk.example";

    /// <summary>
    /// Being const, these values are compiled into each caller, so changing one means rebuilding
    /// every project that reads it.
    /// </summary>
    public const string ReleaseVersion = "0.5.16";
    public const string ReleaseType = "dev";
    public const string ProjectName = "iiko-ixtano";
    public const string SourceName = "plugin";
    public const string PluginName = "IxtanoPlugin";
  }
}
