/*
 * Base for level elements that decide when a level is complete. In play mode, Update asks the
 * subclass's CanEndGame each frame and raises FinishGame a single time, once the game has started
 * and no end animation is playing. The one-shot flag is cleared again whenever the GameManager
 * reports a new level load.
 */
using ParkingGame.Gameplay;
using System;
using UnityEngine;

namespace ParkingGame.Levels
{
    public abstract class GameFinishMonitor : LevelElement
    {
        public event Action FinishGame;

        bool finishTriggered;

        protected abstract bool CanEndGame();

        protected override void Awake()
        {
            if (Application.isPlaying)
            {
                base.Awake();
                GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            }
        }

        protected override void OnDestroy()
        {
            if (Application.isPlaying)
            {
                base.OnDestroy();
                if (GameManager.Instance != null)
                {
                    GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
                }
            }
        }

        void HandleLevelLoaded()
        {
            finishTriggered = false;
        }

        protected virtual void Update()
        {
            if (Application.isPlaying && GameManager.Instance.IsGameStarted && !finishTriggered &&
                CanEndGame() && !GameManager.Instance.EndGameAnimation.IsPlaying)
            {
                // Set before EndGame so later frames do not raise FinishGame again until
                // HandleLevelLoaded clears it.
                finishTriggered = true;
                EndGame();
            }
        }

        protected virtual void EndGame()
        {
            OnFinishGame();
        }
        public void OnFinishGame()
        {
            if (FinishGame != null)
            {
                FinishGame();
            }
        }
    }
}
