/*
 * Keeps the last awakened instance as Instance, and shows or hides the gear sticks or the steering
 * button controls inside the setup that currentSetup picks. Only that setup is touched, so
 * changing currentSetup later leaves the old setup's controls as they were.
 */
using UnityEngine;

namespace ParkingGame.Vehicles
{
    /// <summary>
    /// The HUD steering setups the player chooses from; the current one holds the gear stick and
    /// the steering buttons.
    /// </summary>
    public class SteeringOptionsManager : MonoBehaviour
    {
        public static SteeringOptionsManager Instance { get; private set; }

        public GameObject[] steeringSetups;
        public int currentSetup;

        public GameObject CurrentSteeringSetupObject
        {
            // currentSetup must be a valid index into steeringSetups, or this throws.
            get { return steeringSetups[currentSetup]; }
        }

        void Awake()
        {
            Instance = this;
        }

        public void ChangeGearBoxVisibility(bool visible)
        {
            // Passing true includes inactive children, so hidden controls can be found and shown
            // again.
            foreach (GearStick gearStick in CurrentSteeringSetupObject.GetComponentsInChildren<GearStick>(true))
            {
                gearStick.gameObject.SetActive(visible);
            }
        }

        public void ChangeButtonSteers(bool visible)
        {
            foreach (InputControll control in CurrentSteeringSetupObject.GetComponentsInChildren<InputControll>(true))
            {
                control.gameObject.SetActive(visible);
            }
        }
    }
}
