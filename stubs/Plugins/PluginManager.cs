// Stand-in for the plug-in manager (not available here): no plug-in starts by itself, so it is
// ready only once the host says its plug-ins are up.
public static class PluginManager
{
    public static bool IsPluginManagerReady { get; set; }
}
