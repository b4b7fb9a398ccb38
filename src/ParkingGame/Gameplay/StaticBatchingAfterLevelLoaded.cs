/*
 * Statically combines the children of this object once the level is ready: immediately when there
 * is no GameManager or its level is already loaded, otherwise on its LevelLoaded event, which
 * OnDestroy unsubscribes.
 */
using UnityEngine;



namespace ParkingGame.Gameplay 
{
	public class StaticBatchingAfterLevelLoaded : MonoBehaviour {
		
		void Start () {
			if (GameManager.Instance != null) {
				if (GameManager.Instance.IsLevelLoaded) {
					HandleLevelLoaded();
				} else {
					GameManager.Instance.LevelLoaded += HandleLevelLoaded;
				}
			} else {
				HandleLevelLoaded();
			}
			
		}

		void HandleLevelLoaded()
		{
			StaticBatchingUtility.Combine(gameObject);
		}

		void OnDestroy()
		{
			if (GameManager.Instance != null) {
				GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			}
		}
	}
}
