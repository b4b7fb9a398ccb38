using UnityEngine;

namespace ParkingGame.Vehicles
{
    /// <summary>
    /// The HUD gear stick: state 0 is reverse, the states above it drive forward. Each gear change
    /// is sent to PlayerInput.
    /// </summary>
    public class GearStick : MonoBehaviour
    {
        public int stateCount = 2;

        public int State { get; private set; }

        public void IncreaseState()
        {
            State = Mathf.Min(State + 1, stateCount - 1);
            CallEvent();
        }

        public void CallEvent()
        {
            if (State == 0)
            {
                PlayerInput.Instance.GearDown();
            }
            else
            {
                PlayerInput.Instance.GearUp();
            }
        }
    }
}
