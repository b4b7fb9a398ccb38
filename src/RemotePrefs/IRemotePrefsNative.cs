/*
 * Contract for a native key-value settings store: an availability flag, sync and reset, and typed
 * int, string and float setters and getters, where each getter also has an overload that takes a
 * default value.
 */
using System;
using UnityEngine;

namespace RemotePrefs
{
    public interface IRemotePrefsNative
    {
        Boolean isAvailable { get; }

        void Synchronize();
        void ResetAllValues();

        void SetInt(String key, Int32 value);
        void SetString(String key, String value);
        void SetFloat(String key, float value);

        Int32 GetInt(String key);
        String GetString(String key);
        float GetFloat(String key);

        Int32 GetInt(String key, Int32 defaultValue);
        String GetString(String key, String defaultValue);
        float GetFloat(String key, float defaultValue);
    }
}
