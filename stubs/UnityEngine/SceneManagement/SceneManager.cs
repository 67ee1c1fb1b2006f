// Stand-in for Unity's scene management (UnityEngine.SceneManagement). The project imports the
// namespace (UnityUtility) but calls nothing in it, so this declares the namespace alone.
namespace UnityEngine.SceneManagement
{
}
