/*
 * Reuses a target's Highlight or adds one, then overwrites its outline flag, icon and color;
 * StopHighlighting destroys it. Registering in Awake lets callers find the manager through
 * HopperRoot.Get.
 */
using UnityEngine;
using CaldaLia.HopperCore;

namespace CaldaLia.Managers
{
    /// <summary>
    /// Marks highlighted objects with a Highlight component, which the view draws as an outline or
    /// glow in its color, with the icon above the object.
    /// </summary>
    public class HighlightingManager : HopperManagerMonoBehaviour<HighlightingManager>
    {
        [SerializeField]
        private Color m_DefaultColor = Color.yellow;

        private void Awake()
        {
            RegisterManager();
        }

        public void StartHighlighting(Transform target, bool useOutline, Texture2D icon = null)
        {
            // Without a color, the serialized default is used, yellow unless set in the inspector.
            StartHighlighting(target, useOutline, icon, m_DefaultColor);
        }

        public void StartHighlighting(Transform target, bool useOutline, Texture2D icon, Color color)
        {
            Highlight highlight = target.GetComponent<Highlight>();
            // Reusing the component makes a repeated call restyle the target instead of adding a
            // second Highlight.
            if (highlight == null)
                highlight = target.gameObject.AddComponent<Highlight>();
            highlight.UseOutline = useOutline;
            highlight.Icon = icon;
            highlight.Color = color;
        }

        public void StopHighlighting(Transform target)
        {
            Highlight highlight = target.GetComponent<Highlight>();
            // Unity destroys the component at the end of the frame, so GetComponent still finds it
            // until then.
            if (highlight != null)
                Destroy(highlight);
        }
    }

    public class Highlight : MonoBehaviour
    {
        public bool UseOutline;
        public Texture2D Icon;
        public Color Color;
    }
}
