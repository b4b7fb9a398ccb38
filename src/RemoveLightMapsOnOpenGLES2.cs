/*
 * Clears lightmaps on all active renderers after a level loads, if the graphics device version
 * contains "2.0".
 */
using UnityEngine;
using ParkingGame.Gameplay;

	public class RemoveLightMapsOnOpenGLES2 : MonoBehaviour {

		void Start () {
			Debug.Log("------------------------- RemoveLightMapsOnOpenGLES2 -> graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "|");
			if (GameManager.Instance != null) {
				// Without a GameManager at Start nothing is hooked and lightmaps are kept.
				GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
			}
		}

		void GameManager_Instance_LevelLoaded ()
		{
			RemoveLightMapsOnOGL2 ();
		}

		void RemoveLightMapsOnOGL2 ()
		{
			// This is a plain substring test: "OpenGL ES 2.0" matches, as would any version string
			// containing 2.0.
			if (SystemInfo.graphicsDeviceVersion.IndexOf ("2.0") != -1) {
				Debug.Log ("------------------------- DEACTIVATE");
				Renderer[] meshRenderers = GameObject.FindObjectsOfType<Renderer> ();
				for (int i = 0; i < meshRenderers.Length; i++) {
					// An index of -1 tells Unity the renderer uses no lightmap.
					meshRenderers [i].lightmapIndex = -1;
				}
			}
 		}

		void OnDestroy () {
			if (GameManager.Instance != null) {
				GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
			}
		}
		
}
