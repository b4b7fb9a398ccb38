/*
 * Runs a follow mission in which the player must trail a played-back ghost car, staying between a
 * minimum and a maximum distance from it. Awake hooks into the ghost, game and indicator
 * singletons, and HandleGhostLoaded picks up the ghost car and sets up the radar and distance bar.
 * Update then measures the gap each frame and feeds it to the indicator as progress. Bracket
 * changes and expired timers come back from the indicator and either fail the game at once or
 * start a countdown, depending on gameFinishType. Success comes only when playback ends in the
 * JustRight bracket, which makes CanEndGame true.
 */
using ValvitixGhost;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Levels
{
    public class FollowVehicleFinish : GameFinishMonitor
    {
        public int trafficGroupID;

        /// <summary>
        /// Distance thresholds in world units: minDistance and maxDistance map to the full and
        /// empty ends of the indicator bar, and the two warning values set where its colour zones
        /// change (see InitIndicators).
        /// </summary>
        public float minDistance = 5f;
        public float minDistanceWarning = 10f;

        public float maxDistanceWarning = 20f;
        public float maxDistance = 30f;

        public float lostVisibilityTimer = 10f;
        /// <summary>
        /// Seconds given to the indicator's distance timer when the player leaves the JustRight
        /// bracket in WaitWhenOutOfBounds mode.
        /// </summary>
        public float warningZoneTimer = 7.5f;

        /// <summary>
        /// EndWhenOutOfBounds fails the game the moment the player is too close or too far;
        /// WaitWhenOutOfBounds shows a warning and a countdown instead.
        /// </summary>
        public GameFinishType gameFinishType = GameFinishType.WaitWhenOutOfBounds;
        public enum GameFinishType
        {
            EndWhenOutOfBounds,
            WaitWhenOutOfBounds
        };

        GhostPlayer followedVehicle;
        /// <summary>
        /// Set only when playback ends in the JustRight bracket, cleared when a new ghost is
        /// loaded, and returned by CanEndGame.
        /// </summary>
        bool isGameOver;
        float currentDistance;

        string messageGotTooClose = "Too close, they spotted you!";
        string messageGotTooFar = "Too far. They got away!!!";

        string messageGettingTooClose = "You're getting too close";
        string messageGettingTooFar = "You're getting too far";

        protected override void Awake()
        {
            base.Awake();
            // Subscriptions are made only in play mode, and the indicator events are skipped when
            // no FollowIndicator exists.
            if (Application.isPlaying)
            {
                GhostManager.Instance.GhostLoaded += HandleGhostLoaded;
                GameManager.Instance.GameFinished += HandleGameFinished;
                GameManager.Instance.GameRestart += HandleGameRestart;

                // Distance indicator events
                if (FollowIndicator.Instance != null)
                {
                    FollowIndicator.Instance.WarningDistanceChanged += HandleWarningDistanceChanged;
                    FollowIndicator.Instance.DistanceTimePassed += HandleDistanceTimePassed;
                }
            }
        }

        protected override void OnDestroy()
        {
            // Each singleton is null-checked before unsubscribing, and the ghost's PlaybackEnded
            // handler is removed if a vehicle is still held.
            if (Application.isPlaying)
            {
                base.OnDestroy();
                if (GhostManager.Instance != null)
                {
                    GhostManager.Instance.GhostLoaded -= HandleGhostLoaded;
                }

                if (followedVehicle != null)
                {
                    followedVehicle.PlaybackEnded -= HandlePlaybackEnded;
                }

                if (FollowIndicator.Instance != null)
                {
                    FollowIndicator.Instance.WarningDistanceChanged -= HandleWarningDistanceChanged;
                    FollowIndicator.Instance.DistanceTimePassed -= HandleDistanceTimePassed;
                }

                if (GameManager.Instance != null)
                {
                    GameManager.Instance.GameFinished -= HandleGameFinished;
                    GameManager.Instance.GameRestart -= HandleGameRestart;
                }
            }
        }

        protected override void Update()
        {
            // Nothing is measured until a ghost has been picked up; ResetVehicle clears it on
            // restart or finish, which stops this loop and also skips the base finish check.
            if (Application.isPlaying && followedVehicle != null)
            {
                base.Update();
                if (FollowStarted())
                {
                    if (!FollowIndicator.Instance.IsEnabled)
                    {
                        FollowIndicator.Instance.ShowIndicator();
                    }
                    currentDistance = Vector3.Distance(GameManager.Instance.Vehicle.transform.position, followedVehicle.transform.position);
                    SetIndicator();
                }
            }
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();

            // The first six keys are read by indexer and unboxed directly, so they must be present
            // and stored as exactly int or float; warningZoneTimer and gameFinishType are optional
            // and keep their current values when absent.
            if (elementParameters != null)
            {
                trafficGroupID = (int)elementParameters["trafficGroupID"];
                minDistance = (float)elementParameters["minDistance"];
                minDistanceWarning = (float)elementParameters["minDistanceWarning"];
                maxDistance = (float)elementParameters["maxDistance"];
                maxDistanceWarning = (float)elementParameters["maxDistanceWarning"];
                lostVisibilityTimer = (float)elementParameters["lostVisibilityTimer"];

                object parameterValue;
                elementParameters.TryGetValue("warningZoneTimer", out parameterValue);
                if (parameterValue != null)
                {
                    warningZoneTimer = (float)parameterValue;
                }
                elementParameters.TryGetValue("gameFinishType", out parameterValue);
                if (parameterValue != null)
                {
                    gameFinishType = (GameFinishType)parameterValue;
                }
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            
            // Creates the dictionary when absent, then writes every tunable, the enum included, so
            // a later load finds all keys.
            if (elementParameters == null)
            {
                elementParameters = new System.Collections.Generic.Dictionary<object, object>();
            }

            elementParameters["trafficGroupID"] = trafficGroupID;
            elementParameters["minDistance"] = minDistance;
            elementParameters["minDistanceWarning"] = minDistanceWarning;
            elementParameters["maxDistance"] = maxDistance;
            elementParameters["maxDistanceWarning"] = maxDistanceWarning;
            elementParameters["lostVisibilityTimer"] = lostVisibilityTimer;
            elementParameters["warningZoneTimer"] = warningZoneTimer;
            elementParameters["gameFinishType"] = gameFinishType;
        }

        bool FollowStarted()
        {
            // True only while a ghost is held and enabled and the game is either Playing or
            // WaitingForPlayer; the bracket handler ignores changes otherwise.
            return followedVehicle != null && followedVehicle.enabled &&
                   (GameManager.Instance.GameState == GameState.Playing ||
                   GameManager.Instance.GameState == GameState.WaitingForPlayer);
        }

        void HandleGhostLoaded()
        {
            // Ghosts are followed only in playback: the method returns when there is no
            // GhostLevelElement in the scene or it is set to record ghost data.
            var ghostLevelElement = FindObjectOfType(typeof(GhostLevelElement)) as GhostLevelElement;
            if (ghostLevelElement == null || ghostLevelElement.recordGhostData)
            {
                return;
            }
            isGameOver = false;

            if (GhostManager.Instance.ghostCar != null)
            {
                followedVehicle = GhostManager.Instance.ghostCar;
                followedVehicle.PlaybackEnded += HandlePlaybackEnded;

                // Reuses the ghost's radar marker or adds one, then marks it as a target that is
                // always shown and keeps its radar position updated.
                var radarComponent = followedVehicle.GetComponent<MRObjectDetectedOnRadar>();
                if (radarComponent == null)
                {
                    radarComponent = followedVehicle.gameObject.AddComponent<MRObjectDetectedOnRadar>();
                }
                radarComponent.objectType = Radar3DObjectType.TARGET;
                radarComponent.alwaysShowOnRadar = true;
                radarComponent.updateRadarPosition = true;
                InitIndicators();
            }
            else
            {
                Debug.Log("Ghost Car is NULL!");
            }
        }

        void HandlePlaybackEnded()
        {
            // Unsubscribes first so the handler runs once per ghost. Finishing in JustRight marks
            // success for CanEndGame; any other bracket shows the matching message and fails the
            // game.
            followedVehicle.PlaybackEnded -= HandlePlaybackEnded;
            if (FollowIndicator.Instance.distance == FollowIndicator.DistanceBracket.JustRight)
            {
                isGameOver = true;
            }
            else
            {
                if (FollowIndicator.Instance.distance == FollowIndicator.DistanceBracket.TooClose)
                {
                    MessageDisplayManager.Instance.DisplayMessage(messageGotTooClose);
                }
                else
                {
                    MessageDisplayManager.Instance.DisplayMessage(messageGotTooFar);
                }
                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
            }
        }

        void InitIndicators()
        {
            // Converts the warning distances into 0..1 bar positions relative to
            // minDistance..maxDistance. With the defaults 5, 10, 20 and 30: (10-5)/25 = 0.2 and
            // (20-5)/25 = 0.6. The zones are set before InitColorZones is called.
            var warningZoneMin = (minDistanceWarning - minDistance) / (maxDistance - minDistance);
            var warningZoneMax = (maxDistanceWarning - minDistance) / (maxDistance - minDistance);

            FollowIndicator.Instance.barProgress.colorZones[0].changeValue = warningZoneMin;
            FollowIndicator.Instance.barProgress.colorZones[1].changeValue = warningZoneMax;
            FollowIndicator.Instance.barProgress.InitColorZones();

            // The on-screen car marker tracks the ghost, raised by the height of the ghost's
            // bounds so it sits above the car in both camera modes.
            var bounds = Util.CalculateObjectBounds(followedVehicle.gameObject);
            FollowIndicator.Instance.carIndicator.worldTarget = followedVehicle.transform;
            FollowIndicator.Instance.carIndicator.targetOffsetCabCam = bounds.size.y * Vector3.up;
            FollowIndicator.Instance.carIndicator.targetOffsetOutsideCam = bounds.size.y * Vector3.up;
        }

        void SetIndicator()
        {
            // Inverts the distance into bar progress: with min 5 and max 30, a gap of 5 gives 1, a
            // gap of 17.5 gives 0.5 and a gap of 30 gives 0; gaps outside that range give values
            // above 1 or below 0, which are not clamped here.
            FollowIndicator.Instance.Progress = 1 - (currentDistance - minDistance) / (maxDistance - minDistance);
        }

        void HandleTimePassed()
        {
            FollowIndicator.Instance.VisibilityTimePassed -= HandleTimePassed;
            GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
        }

        void HandleGameRestart()
        {
            ResetVehicle();
        }

        void HandleGameFinished()
        {
            ResetVehicle();
        }

        /// <summary>
        /// Unhooks playback and drops the ghost so Update stops until HandleGhostLoaded picks up a
        /// new one.
        /// </summary>
        void ResetVehicle()
        {
            if (followedVehicle != null)
            {
                followedVehicle.PlaybackEnded -= HandlePlaybackEnded;
                followedVehicle = null;
            }
        }

        private void HandleWarningDistanceChanged(FollowIndicator.DistanceBracket distanceState)
        {
            Debug.Log("WARNING DISTANCE CHANGE " + FollowStarted() + " distanceState = " + distanceState);
            if (followedVehicle != null)
            {
                Debug.Log(GameManager.Instance.GameState + ":" + followedVehicle.enabled);
            }
            if (FollowStarted())
            {
                // JustRight hides any running countdown. TooClose and TooFar either fail at once
                // with the final message, or show the warning message and start a countdown of
                // warningZoneTimer seconds.
                switch (distanceState)
                {
                    case FollowIndicator.DistanceBracket.JustRight:
                        FollowIndicator.Instance.HideDistanceTimer();
                        break;
                    case FollowIndicator.DistanceBracket.TooClose:
                        switch (gameFinishType)
                        {
                            case GameFinishType.EndWhenOutOfBounds:
                                MessageDisplayManager.Instance.DisplayMessage(messageGotTooClose);
                                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
                                break;
                            case GameFinishType.WaitWhenOutOfBounds:
                                MessageDisplayManager.Instance.DisplayMessage(messageGettingTooClose);
                                FollowIndicator.Instance.ShowDistanceTimer(warningZoneTimer);
                                break;
                        }
                        break;
                    case FollowIndicator.DistanceBracket.TooFar:
                        switch (gameFinishType)
                        {
                            case GameFinishType.EndWhenOutOfBounds:
                                MessageDisplayManager.Instance.DisplayMessage(messageGotTooFar);
                                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
                                break;
                            case GameFinishType.WaitWhenOutOfBounds:
                                MessageDisplayManager.Instance.DisplayMessage(messageGettingTooFar);
                                FollowIndicator.Instance.ShowDistanceTimer(warningZoneTimer);
                                break;
                        }
                        break;
                }
            }
        }

        void DistanceWrongAction()
        {
            switch (gameFinishType)
            {
                case GameFinishType.EndWhenOutOfBounds:
                    MessageDisplayManager.Instance.DisplayMessage(messageGotTooClose);
                    GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
                    break;
                case GameFinishType.WaitWhenOutOfBounds:
                    FollowIndicator.Instance.ShowDistanceTimer(warningZoneTimer);
                    break;
            }
        }

        void HandleDistanceTimePassed()
        {
            // Called when the countdown expires; bar zone 0 is treated as too far and any other
            // zone as too close, and the game fails either way.
            if (FollowIndicator.Instance.barProgress.zone == 0)
            {
                MessageDisplayManager.Instance.DisplayMessage("You got too far!");
                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
            }
            else
            {
                MessageDisplayManager.Instance.DisplayMessage("You got too close!");
                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
            }
        }

        protected override bool CanEndGame()
        {
            // Lets the base monitor raise FinishGame once playback has ended with the player in
            // range.
            return isGameOver;
        }
    }
}
