/*
 * Shows or hides its own GameObject by comparing a remote parameter with targetValue, rechecking
 * on enable, on initialization and refresh events, and when OnFacebookLiked runs.
 */
using UnityEngine;

public class ShowElementWithRemoteParameterValue : MonoBehaviour {
    /** True if activated with the value, false if mutually exclusive */
    public bool stateWithValue = false;
    public RemoteParamName paramName = RemoteParamName.None;

    public string targetValue;
    
    void Awake() {
        // Subscribed in Awake rather than OnEnable so the handlers keep firing while the object is
        // inactive and can reactivate it.
        ApplicationInitialization.InitializedEvent += SetState;
        ApplicationInitialization.Refresh += SetState;
    }
    
    void OnEnable() {
        SetState();
    }
    
    void OnDestroy() {
        ApplicationInitialization.InitializedEvent -= SetState;
        ApplicationInitialization.Refresh -= SetState;
    }
    
    void OnFacebookLiked() {
        SetState();
    }
    
    private void SetState() {
        // A match applies stateWithValue and any other value applies its opposite, so with
        // stateWithValue false a match hides the object.
        if (PluginManagerUtil.GetRemoteParameter(paramName) == targetValue) {
            gameObject.SetActive(stateWithValue);
        } else {
            gameObject.SetActive(!stateWithValue);
        }
    }
}
