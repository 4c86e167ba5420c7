// Stand-in for Unity UI (UnityEngine.UI.Button, Image): not Unity's code, only the members this project calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}
