using System;
using System.Collections;
using ParkingGame.Levels;
using Settings;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// Runs the level of the game scene: loads it when the scene starts (LevelPreload,
    /// VehicleLoaded, LevelLoaded), waits for the player's first throttle, ends the game when a
    /// finish monitor says so or a rule fails, and restarts it on request.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public struct VehicleBounds
        {
            public Bounds cabBounds;
            public Bounds totalBounds;
        }

        public static GameManager Instance { get; private set; }

        public static event Action InstanceInit;

        public event Action LevelPreload;
        public event Action VehicleLoaded;
        public event Action LevelLoaded;
        public event Action GameRestart;
        public event Action GameFinished;

        /// <summary>
        /// Played once when the level ends; one that does nothing for a second when none is set.
        /// </summary>
        public GameObjectAnimation EndGameAnimation;

        public bool IsLoadingLevel { get; private set; }
        public bool IsLevelLoaded { get; private set; }
        public bool IsGameStarted
        {
            get { return GameState == GameState.WaitingForPlayer || GameState == GameState.Playing; }
        }
        public GameState GameState { get; private set; }
        public GameResult GameResult { get; private set; }
        /// <summary>
        /// The index of GameSettings' level in its mode's level list, known from Awake on.
        /// </summary>
        public int LevelIndex
        {
            get
            {
                LevelSettings levelSettings = GameSettings.Instance.levelSettings;
                return Array.IndexOf(LevelDataManager.Instance.GetLevelList(levelSettings.GameMode), levelSettings.LevelName);
            }
        }
        public Vehicle Vehicle { get; private set; }
        /// <summary>The trailers of the vehicle's rig, or null when it has none.</summary>
        public Trailer[] Trailers { get; private set; }
        public VehicleBounds VehicleSize { get; private set; }

        public Trailer Trailer
        {
            get { return Trailers == null ? null : Trailers[0]; }
        }

        bool endGameAnimationPlayed;
        GameFinishMonitor[] finishMonitors = new GameFinishMonitor[0];

        void Awake()
        {
            Instance = this;
            if (EndGameAnimation == null)
            {
                EndGameAnimation = gameObject.AddComponent<GameObjectAnimation>();
            }
            if (InstanceInit != null)
            {
                InstanceInit();
            }
        }

        void Start()
        {
            StartCoroutine(LoadLevel());
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void Update()
        {
            if (GameState == GameState.WaitingForPlayer && PlayerInput.Instance.Throttle != 0)
            {
                GameState = GameState.Playing;
            }
        }

        /// <summary>
        /// Plays the loading animation of the scene's AnimationManager, if it has one (the comic
        /// when one is registered, else the fade held until LevelLoaded). A comic is waited for: the
        /// level is taken in on the frame after it ends or is skipped, so the close button, which
        /// subscribes at the end of that frame, is enabled by LevelLoaded. A fade is not waited for.
        /// The scene's objects have started by then, at the earliest the second frame.
        /// </summary>
        IEnumerator LoadLevel()
        {
            IsLoadingLevel = true;
            IsLevelLoaded = false;
            GameState = GameState.Loading;
            endGameAnimationPlayed = false;
            Raise(LevelPreload);
            if (AnimationManager.Instance != null)
            {
                AnimationManager.Instance.PlayAnimation();
                while (AnimationManager.Instance.IsAnimationRegistered)
                {
                    yield return null;
                }
            }
            yield return null;

            Vehicle = FindObjectOfType<Vehicle>();
            Trailer[] trailers = Vehicle == null ? new Trailer[0] : Vehicle.transform.root.GetComponentsInChildren<Trailer>(true);
            Trailers = trailers.Length > 0 ? trailers : null;
            if (Vehicle != null)
            {
                // Measured with the rig unturned, so the sizes are in its own frame: z is the
                // length along its forward.
                Transform rig = Vehicle.transform.root;
                Quaternion rigRotation = rig.rotation;
                rig.rotation = Quaternion.identity;
                VehicleBounds size = new VehicleBounds();
                size.cabBounds = Util.CalculateObjectBounds(Vehicle.gameObject);
                size.totalBounds = size.cabBounds;
                foreach (Trailer trailer in trailers)
                {
                    size.totalBounds.Encapsulate(Util.CalculateObjectBounds(trailer.gameObject));
                }
                VehicleSize = size;
                rig.rotation = rigRotation;
                Raise(VehicleLoaded);
            }

            foreach (GameFinishMonitor monitor in finishMonitors)
            {
                monitor.FinishGame -= HandleFinishGame;
            }
            finishMonitors = FindObjectsOfType<GameFinishMonitor>();
            foreach (GameFinishMonitor monitor in finishMonitors)
            {
                monitor.FinishGame += HandleFinishGame;
            }

            IsLoadingLevel = false;
            IsLevelLoaded = true;
            Raise(LevelLoaded);
            GameState = GameState.WaitingForPlayer;
        }

        void HandleFinishGame()
        {
            PlayEndGameAnimation(GameResult.Success);
        }

        /// <summary>
        /// Plays the end animation once per level; when it has finished the game ends with that
        /// result.
        /// </summary>
        public void PlayEndGameAnimation(GameResult result)
        {
            if (endGameAnimationPlayed)
            {
                return;
            }
            endGameAnimationPlayed = true;
            GameResult = result;
            EndGameAnimation.AnimationFinished += HandleEndGameAnimationFinished;
            EndGameAnimation.Play();
        }

        void HandleEndGameAnimationFinished(GameObjectAnimation animation)
        {
            EndGameAnimation.AnimationFinished -= HandleEndGameAnimationFinished;
            GameState = GameState.Finished;
            Raise(GameFinished);
        }

        /// <summary>
        /// Puts the rig and every level element back to their start and loads the level again.
        /// </summary>
        public void RestartGame()
        {
            StopAllCoroutines();
            EndGameAnimation.AnimationFinished -= HandleEndGameAnimationFinished;
            EndGameAnimation.Stop();
            Raise(GameRestart);
            foreach (TrailerController controller in FindObjectsOfType<TrailerController>())
            {
                controller.EnableTrailer(false);
            }
            if (Trailers != null)
            {
                foreach (Trailer trailer in Trailers)
                {
                    trailer.gameObject.SetActive(true);
                }
            }
            if (Vehicle != null)
            {
                Vehicle.StartEngine();
            }
            foreach (LevelElement element in FindObjectsOfType<LevelElement>())
            {
                element.ResetObjectState();
            }
            StartCoroutine(LoadLevel());
        }

        static void Raise(Action gameEvent)
        {
            if (gameEvent != null)
            {
                gameEvent();
            }
        }
    }
}
