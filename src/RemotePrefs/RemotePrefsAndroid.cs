/*
 * Adapts the ValtaRo native data storage to the IRemotePrefsNative interface by forwarding every
 * read and write to its static calls. It mirrors the storage's state through the StateChange
 * event, so isAvailable answers from a cached value without querying the storage. It tells
 * RemotePrefsAgent when the storage reports Loaded. Each setter writes the value and then asks the
 * storage to synchronize.
 */
namespace RemotePrefs
{
    public class RemotePrefsAndroid : IRemotePrefsNative
    {
        /// <summary>
        /// Seeded from the storage's state at construction, so a storage that is already loaded
        /// counts as available before any event arrives. After that, only
        /// HandleDataStorageStateChange updates it.
        /// </summary>
        private ValtaRo.SDK.NativeDataStorage.SystemState currentSaveState;

        public RemotePrefsAndroid()
        {
            currentSaveState = ValtaRo.SDK.NativeDataStorage.State;
            ValtaRo.SDK.NativeDataStorage.StateChange += HandleDataStorageStateChange;
        }

        public void HandleDataStorageStateChange(ValtaRo.SDK.NativeDataStorage.SystemState newState)
        {
            // Only Loaded triggers a callback; every other state just updates the cached state
            // below.
            switch (newState)
            {
                case ValtaRo.SDK.NativeDataStorage.SystemState.Loaded:
                    PluginAgents.RemotePrefsAgent.PrefsLoaded();
                    break;
                case ValtaRo.SDK.NativeDataStorage.SystemState.Failed:
                case ValtaRo.SDK.NativeDataStorage.SystemState.Loading:
                case ValtaRo.SDK.NativeDataStorage.SystemState.None:
                case ValtaRo.SDK.NativeDataStorage.SystemState.Synchronizing:
                case ValtaRo.SDK.NativeDataStorage.SystemState.Synchronized:
                default:
                    break;
            }
            // Assigned after the switch, so while PrefsLoaded runs, isAvailable still reflects the
            // previous state.
            currentSaveState = newState;
        }

        public bool isAvailable
        {
            // Loaded, and the Synchronizing and Synchronized notices that follow a write, count.
            get { return currentSaveState == ValtaRo.SDK.NativeDataStorage.SystemState.Loaded || currentSaveState == ValtaRo.SDK.NativeDataStorage.SystemState.Synchronizing || currentSaveState == ValtaRo.SDK.NativeDataStorage.SystemState.Synchronized; }
        }

        public void Synchronize()
        {
            ValtaRo.SDK.NativeDataStorage.Synchronize();
        }

        public void ResetAllValues()
        {
            ValtaRo.SDK.NativeDataStorage.ResetValues();
        }

        public void SetInt(string key, int value)
        {
            ValtaRo.SDK.NativeDataStorage.SetInt(key, value);
            // Every write triggers its own synchronize, so three consecutive sets issue three
            // synchronizations.
            Synchronize();
        }

        public void SetString(string key, string value)
        {
            ValtaRo.SDK.NativeDataStorage.SetString(key, value);
            Synchronize();
        }

        public void SetFloat(string key, float value)
        {
            ValtaRo.SDK.NativeDataStorage.SetFloat(key, value);
            Synchronize();
        }

        /// <summary>
        /// The single-argument getters supply fixed defaults of 0, an empty string or 0f.
        /// </summary>
        public int GetInt(string key)
        {
            return ValtaRo.SDK.NativeDataStorage.GetInt(key, 0);
        }

        public string GetString(string key)
        {
            return ValtaRo.SDK.NativeDataStorage.GetString(key, string.Empty);
        }

        public float GetFloat(string key)
        {
            return ValtaRo.SDK.NativeDataStorage.GetFloat(key, 0f);
        }


        /// <summary>
        /// These overloads pass the caller's default straight through to the storage.
        /// </summary>
        public int GetInt(string key, int defaultValue)
        {
            return ValtaRo.SDK.NativeDataStorage.GetInt(key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            return ValtaRo.SDK.NativeDataStorage.GetString(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue)
        {
            return ValtaRo.SDK.NativeDataStorage.GetFloat(key, defaultValue);
        }
    }
}
