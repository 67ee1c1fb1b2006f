// Stand-in for Unity's scene management (UnityEngine.SceneManagement). The project imports the
// namespace (UnityUtility) but calls nothing in it; the one scene's Scene struct is in the engine
// stand-in (GameObject.scene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
