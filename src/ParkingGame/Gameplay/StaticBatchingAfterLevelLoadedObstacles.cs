/*
 * Polls at the end of each frame until a GameManager exists, then until it reports the level
 * loaded, and only then statically combines this object's children; no event is subscribed, so
 * OnDestroy has nothing to remove.
 */
using System.Collections;
using UnityEngine;

namespace ParkingGame.Gameplay 
{
	public class StaticBatchingAfterLevelLoadedObstacles : MonoBehaviour {

		void Awake () {
			StartCoroutine("WaitForGameManager");
		}

		IEnumerator WaitForGameManager()
		{
			while (GameManager.Instance == null) {
				yield return new WaitForEndOfFrame();
			}
			Debug.LogError("do wait");
			HandleLevelLoaded();
		}

		void OnDestroy()
		{
		}

		void HandleLevelLoaded()
		{
			Debug.LogError("is combining");
			if (GameManager.Instance != null) {
				StartCoroutine("WaitForload");
			}
		}

		IEnumerator WaitForload()
		{
			while (!GameManager.Instance.IsLevelLoaded) {
				yield return new WaitForEndOfFrame();
			}
			StaticBatchingUtility.Combine(gameObject);
		}
	}
}
