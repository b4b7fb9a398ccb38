/*
 * Holds a camera type and a relative camera position that are set once in the constructor and only
 * read afterwards through properties; the nested KeyC enum declares six values.
 */
using UnityEngine;
using ParkingGame.Cameras;

public class CameraTypes {
    public enum KeyC
    {
        Back,
        Outside,
        Center,
        Front,
        Right,
        Left
    }

    CameraType currentType;
    RelativeCameraPosition currentPosition;

    public CameraTypes(RelativeCameraPosition aPos, CameraType  aType)
    {
        currentPosition = aPos;
        currentType = aType;
    }

    public CameraType Type { get { return currentType; } }
    public RelativeCameraPosition Position { get { return currentPosition; } }
}
