using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes through the engine and raises LoadSceneFinished with the scene's name once the
/// engine has loaded it.
/// </summary>
public static class UnitySceneManager
{
    public const string GameSceneName = "game";

    public static event Action<string> LoadSceneFinished;

    static UnitySceneManager()
    {
        SceneManager.sceneLoaded += HandleSceneLoaded;
    }

    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    static void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (LoadSceneFinished != null)
        {
            LoadSceneFinished(scene.name);
        }
    }
}
