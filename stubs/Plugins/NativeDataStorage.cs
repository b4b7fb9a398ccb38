// Stand-in for the native data storage SDK (not available here): string values by key, loaded
// from a file under Application.persistentDataPath on first use and written back by Synchronize,
// with the SDK's state notices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace ValtaRo.SDK
{
    public static class NativeDataStorage
    {
        public enum SystemState
        {
            None,
            Loading,
            Loaded,
            Failed,
            Synchronizing,
            Synchronized
        }

        public enum UserType
        {
            NEWUSER,
            RETURNINGUSER
        }

        static Dictionary<string, string> values;
        static UserType typeOfUser;

        public static event Action<SystemState> StateChange;

        public static SystemState State { get; private set; }

        /// <summary>NEWUSER when no saved file was there at load.</summary>
        public static UserType TypeOfUser
        {
            get
            {
                EnsureLoaded();
                return typeOfUser;
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "NativeDataStorage.json"); }
        }

        /// <summary>
        /// Stand-in only: forgets what is in memory, as a new start of the app does; the next use
        /// loads the saved file again.
        /// </summary>
        public static void Restart()
        {
            values = null;
            State = SystemState.None;
        }

        static void EnsureLoaded()
        {
            if (values != null)
            {
                return;
            }
            values = new Dictionary<string, string>();
            SetState(SystemState.Loading);
            bool saved = File.Exists(FilePath);
            if (saved)
            {
                values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
            }
            typeOfUser = saved ? UserType.RETURNINGUSER : UserType.NEWUSER;
            SetState(SystemState.Loaded);
        }

        static void SetState(SystemState state)
        {
            State = state;
            if (StateChange != null)
            {
                StateChange(state);
            }
        }

        /// <summary>Writes every value to the file that the next start loads.</summary>
        public static void Synchronize()
        {
            EnsureLoaded();
            SetState(SystemState.Synchronizing);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            SetState(SystemState.Synchronized);
        }

        public static void ResetValues()
        {
            EnsureLoaded();
            values.Clear();
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            values[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
