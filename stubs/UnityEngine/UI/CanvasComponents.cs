// Stand-in for Unity's UI module (UnityEngine.UI): the canvas's CanvasScaler and GraphicRaycaster.
// They hold their settings; nothing is scaled or drawn, and clicks come from the host.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
        public enum BlockingObjects { None }

        public BlockingObjects blockingObjects = BlockingObjects.None;
    }
}
