// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// Scenes: loaded by the loop (Loop.cs) at the start of the next frame.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
}
