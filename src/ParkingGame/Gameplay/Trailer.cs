using System;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// A trailer of the player's rig. It tells when it enters or leaves the level's end zone, with
    /// its index in GameManager.Trailers.
    /// </summary>
    public class Trailer : MonoBehaviour
    {
        public event Action<Transform, int> EndGameTriggerEntered;
        public event Action<Transform, int> EndGameTriggerExited;

        int Index
        {
            get { return Array.IndexOf(GameManager.Instance.Trailers, this); }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<GameFinishMonitor>() != null && EndGameTriggerEntered != null)
            {
                EndGameTriggerEntered(other.transform, Index);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<GameFinishMonitor>() != null && EndGameTriggerExited != null)
            {
                EndGameTriggerExited(other.transform, Index);
            }
        }
    }
}
