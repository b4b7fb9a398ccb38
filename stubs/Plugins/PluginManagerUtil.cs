// Stand-in for the remote config plug-in (not available here): the parameters it last received,
// read as text, bool or int with the caller's default when missing or unreadable.
using System.Collections.Generic;
using System.Globalization;

public static class PluginManagerUtil
{
    static Dictionary<RemoteParamName, string> parameters = new Dictionary<RemoteParamName, string>();

    /// <summary>
    /// Stand-in only: the remote config delivers a new set of parameters, which replaces the old
    /// one; listeners of ApplicationInitialization.Refresh are told.
    /// </summary>
    public static void SetRemoteParameters(Dictionary<RemoteParamName, string> received)
    {
        parameters = new Dictionary<RemoteParamName, string>(received);
        ApplicationInitialization.OnRefresh();
    }

    /// <summary>The parameter's text, or an empty string when it is missing.</summary>
    public static string GetRemoteParameter(RemoteParamName name)
    {
        string value;
        return parameters.TryGetValue(name, out value) ? value : string.Empty;
    }

    public static bool GetRemoteParamBool(RemoteParamName name, bool defaultValue)
    {
        bool value;
        return bool.TryParse(GetRemoteParameter(name), out value) ? value : defaultValue;
    }

    public static int GetRemoteParameterInt(RemoteParamName name, int defaultValue)
    {
        int value;
        return int.TryParse(GetRemoteParameter(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }
}
