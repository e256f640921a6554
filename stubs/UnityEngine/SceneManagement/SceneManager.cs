// Stand-in for the Unity engine: UnityEngine.SceneManagement (the game imports the namespace; one scene, built by MainScene).
namespace UnityEngine.SceneManagement {
	public static class SceneManager { }
}
