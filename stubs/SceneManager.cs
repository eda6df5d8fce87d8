// Part of the plain stand-in for the Unity engine, not Unity.

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single }

public record struct Scene(int buildIndex);

public static class SceneManager
{
    private static int _active = -1, _pending = -1;

    // Set by the host
    public static int sceneCountInBuildSettings { get; set; }

    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => new Scene(_active);

    // At the end of the frame, as in Unity
    public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => _pending = sceneBuildIndex;

    internal static void Load()
    {
        if (_pending >= 0)
        {
            GameObject._scene.Clear();
            (_active, _pending) = (_pending, -1);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
