using System;
using System.Collections.Generic;

/// <summary>
/// A step the player takes on an ExtendableCheckpoint once parked there.
/// </summary>
public interface ICheckpointExtension
{
    bool IsRegistered { get; }
    bool IsActive { get; }

    event Action ExtensionStarted;
    event Action ExtensionEnded;

    void StartExtension();
    void StopExtension();
    void ResetState();
    void ResetState(bool isActive, bool isRegistered);
    void ElementParametersSaving(Dictionary<object, object> elementParameters);
    void ElementParametersLoaded(Dictionary<object, object> elementParameters);
    void ResetObjectState();
    void CleanForRewind();
}
