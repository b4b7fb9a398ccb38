using System;
using RemotePrefs;

namespace PluginAgents
{
    /// <summary>
    /// The game's remote prefs, kept in the device's native storage through RemotePrefsAndroid.
    /// Loaded is raised when the native storage has loaded the saved prefs.
    /// </summary>
    public static class RemotePrefsAgent
    {
        static IRemotePrefsNative prefs;

        public static event Action Loaded;

        static IRemotePrefsNative Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new RemotePrefsAndroid();
                }
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Prefs.SetString(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.GetInt(key, defaultValue);
        }

        public static void Save()
        {
            Prefs.Synchronize();
        }

        public static void PrefsLoaded()
        {
            if (Loaded != null)
            {
                Loaded();
            }
        }
    }
}
