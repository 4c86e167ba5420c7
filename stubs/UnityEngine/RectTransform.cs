// Stand-in for the Unity engine (UnityEngine.RectTransform): not Unity's code, only the members this project calls.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }
}
