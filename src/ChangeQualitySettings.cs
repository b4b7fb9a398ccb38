/*
 * Picks a Unity quality preset by device performance class or exact device type once application
 * initialization has finished. The inspector arrays become a parameter table in which each entry
 * maps the key "quality" to a preset name. When parameters arrive, SetParameters finds that name
 * in QualitySettings.names and applies its index, then SetTier lowers the graphics tier on
 * iPhone6plus and iPadPro.
 */
using System.Collections.Generic;
using UnityEngine;

// handles quality setting for different devices, picking a quality preset per device performance class or device type
public class ChangeQualitySettings : ChangeParametersOnTargetPerformanceBaseClass {
    #region Class	
    [System.Serializable]
    public class QualityClassChange {
        public Performance.DevicePerformanceClass devicePerformance;

        [Header("<Quality Setting Name> needs to be in list in quality settings")]
        public string qualitySettingName;
    }

    [System.Serializable]
    public class QualityDeviceChange {
        public Performance.iOSDeviceType deviceType;

        [Header("<Quality Setting Name> needs to be in list in quality settings")]
        public string qualitySettingName;
    }
    #endregion

    /// <summary>
    /// The preset name must match an entry in QualitySettings.names exactly, or no level is
    /// applied.
    /// </summary>
    public QualityClassChange[] qualityClass;
    public QualityDeviceChange[] qualityDevices;

    /// <summary>
    /// The same key is written by InitFunctionalityParams and read by SetParameters.
    /// </summary>
    private readonly string qualityParamName = "quality";

    #region Unity Runtime	
    /// <summary>
    /// Runs setup at once if initialization is done, otherwise waits for the event.
    /// </summary>
    protected override void Awake() {
        if(ApplicationInitialization.IsInitialized) {
            InitQuality();
        } else {
            ApplicationInitialization.InitializedEvent += InitQuality;
        }
    }

    private void InitQuality() {
        // Unsubscribes first so the handler runs only once even if the event fires again.
        ApplicationInitialization.InitializedEvent -= InitQuality;

        functionality = Performance.PerformanceFunctionality.QUALITY_SETTINGS;

        Application.targetFrameRate = 60;

        // Runs after functionality is assigned, so base setup already sees QUALITY_SETTINGS.
        base.Awake();
    }

    private void SetTier(string deviceIndentifier) {
        Debug.LogError("ACTIVE TIER: " + UnityEngine.Graphics.activeTier.ToString());
        // Compares against enum names, the same string form used for deviceIdentifier in
        // InitFunctionalityParams.
        if(deviceIndentifier == Performance.iOSDeviceType.iPhone6plus.ToString() || deviceIndentifier == Performance.iOSDeviceType.iPadPro.ToString() ) {
            Debug.LogError("CHANGING TIER");
            UnityEngine.Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier1;
        }
    }

    protected override bool SetParameters(Dictionary<string, string> parameters) {
        bool success = false;

        if(parameters != null && parameters.Count > 0) {
            string qualitySettingName;

            if(parameters.TryGetValue(qualityParamName, out qualitySettingName)) {
                // Success only means the key exists; a name that matches no preset still returns
                // true and keeps the current level. With names [Low, Medium, High] and "Medium",
                // level 1 is applied.
                success = true;
                for(int i = 0; i < QualitySettings.names.Length; i++) {
                    if(QualitySettings.names[i] == qualitySettingName) {
                        Debug.Log("[ DEV ] >>> : Setting Quality to: " + qualitySettingName);
                        QualitySettings.SetQualityLevel(i);
                        break;
                    }
                }
            }
        }

        // Runs on every call, even when parameters are null or empty.
        SetTier( Performance.DevicePerformance.Instance.GetCurrentStringIdentifier() );

        return success;
    }

    protected override void InitFunctionalityParams( Performance.PerformanceFunctionality func) {

        localParameters = new Performance.DisabledFunctionalityParams();
        localParameters.functionalityType = Performance.PerformanceFunctionality.QUALITY_SETTINGS;

        // An empty array leaves classParams unassigned rather than set to an empty array.
        if(qualityClass.Length>0) {
            localParameters.classParams = new Performance.DisabledClassParam[qualityClass.Length];
            for(int i = 0; i < qualityClass.Length; i++) {
                localParameters.classParams[i] = new Performance.DisabledClassParam();
                localParameters.classParams[i].performanceClass = qualityClass[i].devicePerformance;
                localParameters.classParams[i].parameters = new Dictionary<string, string>();
                localParameters.classParams[i].parameters[qualityParamName] = qualityClass[i].qualitySettingName;
            }
        }

        if(qualityDevices.Length>0) {
            localParameters.deviceParams = new Performance.DisabledDeviceParam[qualityDevices.Length];
            for(int i = 0; i < qualityDevices.Length; i++) {
                localParameters.deviceParams[i] = new Performance.DisabledDeviceParam();
                localParameters.deviceParams[i].deviceIdentifier = qualityDevices[i].deviceType.ToString();
                localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
                localParameters.deviceParams[i].parameters[qualityParamName] = qualityDevices[i].qualitySettingName;
            }
        }
    }
    #endregion
}
