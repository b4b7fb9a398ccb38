/*
 * Decides when a parking level is won and how precisely the vehicle was parked. Trigger events
 * from the vehicle and its trailers track which parts are inside the end zone. Each frame, Update
 * turns that into IsInFinishZone and IsInFinishZoneStopped and, once the game has started, a
 * ParkingPrecision score from distance and angle to tagged placement markers. The base monitor
 * then ends the game when the vehicle is stopped in the zone with a score at or above
 * RequiredPrecision, which is lower on early levels. InitSettings runs at Awake and on every
 * reset.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;

namespace ParkingGame.Levels
{
    public class PreciseParkingFinish : GameFinishMonitor, IParkingPoint
    {
        /// <summary>
        /// Summed distance, in world units, at which the distance score reaches zero;
        /// maxApproachAngle plays the same role for the summed angle in degrees.
        /// </summary>
        public float maxRewardedDistance = 5f;
        public bool includeAngleInCalculation = true;
        public float maxApproachAngle = 30f;

        // Parking precision
        public float ParkingPrecision { get; private set; }
        public float RequiredPrecision { get; private set; }
        public bool IsInFinishZoneStopped { get; private set; }
        public bool IsInFinishZone { get; private set; }
        /// <summary>
        /// When true, the truck and every trailer must be inside the zone; when false, any one part
        /// is enough.
        /// </summary>
        public bool requireAllPartsInEndZone = true;

        bool isCarInEndZone;
        /// <summary>
        /// Incremented and decremented by trailer trigger events, so it counts enter events, not
        /// distinct trailers.
        /// </summary>
        int trailersInEndZone;

        GameObject truckPlacement;
        GameObject[] trailerPlacement;

        float[] distances;
        float distance;
        float distanceMultiplier;

        float[] angles;
        float alignment;
        float angleMultiplier;

        protected override void Awake()
        {
            if (Application.isPlaying)
            {
                base.Awake();
                InitSettings();
            }
        }

        protected override void Update()
        {
            if (Application.isPlaying)
            {
                // CalculateCanEndGame runs before CalculateIsInEndZone, so the stopped check uses
                // IsInFinishZone from the previous frame. Precision is scored only after the game
                // starts, and base.Update then checks CanEndGame.
                CalculateCanEndGame();
                CalculateIsInEndZone();

                if (GameManager.Instance.IsGameStarted)
                {
                    CalculateParkingPrecision();
                }
                base.Update();
            }
        }

        protected override bool CanEndGame()
        {
            return IsInFinishZoneStopped && ParkingPrecision >= RequiredPrecision;
        }

        protected override void EndGame()
        {
            base.EndGame();
            // Stops the vehicle's engine after FinishGame has been raised.
            GameManager.Instance.Vehicle.StopEngine();
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            InitSettings();
        }

        void InitSettings()
        {
            isCarInEndZone = false;
            trailersInEndZone = 0;
            SetRequiredParkingPrecision();
            InitCarSettings();
        }

        void SetRequiredParkingPrecision()
        {
            RequiredPrecision = 0.7f;
            if (GameManager.Instance.LevelIndex < 10)
            {
                // Eases the requirement on the first ten levels: LevelIndex 0 needs 0.6,
                // LevelIndex 5 needs 0.7 - 0.05 = 0.65, and level 10 and beyond need 0.7.
                RequiredPrecision -= (1 - GameManager.Instance.LevelIndex / 10f) * 0.1f;
            }
        }

        void CalculateIsInEndZone()
        {
            if (GameManager.Instance.Vehicle == null)
            {
                IsInFinishZone = false;
            }
            else
            {
                // Counts as in the zone only when the required parts are inside, the vehicle
                // reports a correct approach angle and every waypoint has been visited.
                IsInFinishZone = IsVehicleInEndZone() &&
                                 GameManager.Instance.Vehicle.CorrectApproachAngle &&
                                 WaypointManager.Instance.VisitedAll;
            }
        }

        bool IsVehicleInEndZone()
        {
            if (requireAllPartsInEndZone)
            {
                return isCarInEndZone && (GameManager.Instance.Trailers == null ||
                (trailersInEndZone == GameManager.Instance.Trailers.Length));
            }
            return isCarInEndZone || (GameManager.Instance.Trailers != null && trailersInEndZone > 0);
        }

        void CalculateCanEndGame()
        {
            if (GameManager.Instance.Vehicle == null)
            {
                IsInFinishZoneStopped = false;
            }
            else
            {
                // The vehicle must also be nearly still, with Velocity below 0.22.
                IsInFinishZoneStopped = IsInFinishZone && GameManager.Instance.Vehicle.Velocity < 0.22f;
            }
        }

        void CalculateParkingPrecision()
        {
            if (IsInFinishZone)
            {
                ParkingPrecision = CalculatePrecisionMultiplier();
            }
            else
            {
                ParkingPrecision = 0;
            }
        }

        public float CalculatePrecisionMultiplier()
        {
            // The score is driven by distance. The summed distances (truck plus mean trailer) give
            // a linear multiplier that is 1 at 0 and 0 at maxRewardedDistance. The angle
            // multiplier gets a 0.05 bonus and scales only half the result, so the score lies
            // between half and all of distanceMultiplier. With the defaults, a distance of 1 gives
            // 0.8, and angles summing to 6 give 24/30 + 0.05 = 0.85, so the result is (0.8 + 0.85
            // × 0.8) / 2 = 0.74.
            distances = CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
            distance = distances.Sum();
            distanceMultiplier = Mathf.Clamp01((maxRewardedDistance - distance) / maxRewardedDistance);
            if (!includeAngleInCalculation)
                return distanceMultiplier;

            angles = CalculateAngles(GetTruckPlacement(), GetTrailerPlacement());
            alignment = angles.Sum();
            angleMultiplier = Mathf.Clamp01((maxApproachAngle - alignment) / maxApproachAngle + 0.05f);
            return (distanceMultiplier + angleMultiplier * distanceMultiplier) / 2f;
        }

        /// <summary>
        /// Returns the truck's angle to its placement marker and the mean of each trailer's angle
        /// to the marker at the same index, in degrees; either is 0 when that part is absent.
        /// </summary>
        float[] CalculateAngles(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            float truckAngle = 0;
            float trailerAngle = 0;

            if (GameManager.Instance.Vehicle != null)
            {
                truckAngle = Vector3.Angle(GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);
            }
            if (GameManager.Instance.Trailers != null)
            {
                var tempTrailerAngle = 0f;

                for (var i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    tempTrailerAngle += Vector3.Angle(GameManager.Instance.Trailers[i].transform.forward,
                                                      trailerPlacement[i].transform.forward);
                }
                trailerAngle = tempTrailerAngle / GameManager.Instance.Trailers.Length;
            }
            return new[] { truckAngle, trailerAngle };
        }

        public float[] CalculateDistances()
        {
            return CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
        }

        GameObject[] GetTrailerPlacement()
        {
            if (trailerPlacement == null)
            {
                trailerPlacement = GameObject.FindGameObjectsWithTag("TrailerPlacement");
                // Sorted by name so marker i pairs with Trailers[i]; the result is cached after
                // the first search.
                trailerPlacement = trailerPlacement.OrderBy(x => x.name).ToArray();
            }
            return trailerPlacement;
        }

        GameObject GetTruckPlacement()
        {
            if (truckPlacement == null)
            {
                // Searched again on each call while no marker has been found.
                truckPlacement = GameObject.FindWithTag("TruckPlacement");
            }
            return truckPlacement;
        }

        float[] CalculateDistances(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            float truckDistance = 0;
            float trailerDistance = 0;

            // Heights are zeroed so only the horizontal offset counts.
            var tempVehiclePosition = GameManager.Instance.Vehicle.transform.position;
            tempVehiclePosition.y = 0;
            var tempTruckPlacementPosition = truckPlacement.transform.position;
            tempTruckPlacementPosition.y = 0;

            if (GameManager.Instance.Vehicle != null)
            {
                truckDistance = Vector3.Distance(tempVehiclePosition, tempTruckPlacementPosition);
            }
            if (GameManager.Instance.Trailers != null)
            {
                var tempTrailerDistance = 0f;

                for (var i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    var tempTrailerPosition = GameManager.Instance.Trailers[i].transform.position;
                    var tempTrailerPlacementPosition = trailerPlacement[i].transform.position;

                    tempTrailerPosition.y = 0;
                    tempTrailerPlacementPosition.y = 0;

                    tempTrailerDistance += Vector3.Distance(tempTrailerPosition,
                                                            tempTrailerPlacementPosition);
                }
                // Trailer distances are averaged, so several trailers weigh as much as one.
                trailerDistance = tempTrailerDistance / GameManager.Instance.Trailers.Length;
            }
            return new[] { truckDistance, trailerDistance };
        }

        void InitCarSettings()
        {
            // When the vehicle is not spawned yet, waits once for VehicleLoaded and then wires the
            // trigger events.
            if (GameManager.Instance.Vehicle != null)
            {
                InitCarEvents();
            }
            else
            {
                GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
            }
        }

        void HandleVehicleLoaded()
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            InitCarEvents();
        }

        void InitCarEvents()
        {
            // Removes each handler before adding it, so repeated calls from resets do not
            // subscribe twice.
            GameManager.Instance.Vehicle.EndGameTriggerEntered -= CarInEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerExited -= CarOutOfEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerEntered += CarInEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerExited += CarOutOfEndZone;
            if (GameManager.Instance.Trailers != null)
            {
                for (var i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    GameManager.Instance.Trailers[i].EndGameTriggerEntered -= TrailerInEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerExited -= TrailerOutOfEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerEntered += TrailerInEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerExited += TrailerOutOfEndZone;
                }
            }
        }

        void CarInEndZone(Transform trigger)
        {
            isCarInEndZone = true;
        }

        void CarOutOfEndZone(Transform trigger)
        {
            isCarInEndZone = false;
        }

        void TrailerInEndZone(Transform trigger, int index)
        {
            trailersInEndZone += 1;
        }

        void TrailerOutOfEndZone(Transform trigger, int index)
        {
            trailersInEndZone -= 1;
        }
    }
}
