/*
 * Singleton that reads a color custom property from the root of one UI document, falling back to
 * white when the property is not set.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace GarreDex.Core.UI
{
    public class UIStyleColorProvider : MonoBehaviour
    {
        [SerializeField]
        private UIDocument m_Document;

        public static UIStyleColorProvider Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public Color GetColorFromStyleClass(string colorVarName)
        {
            // The name must be the full custom property name, starting with two dashes, and a
            // value is found only after the root has been styled.
            CustomStyleProperty<Color> uiColor = new CustomStyleProperty<Color>(colorVarName);
            if (m_Document.rootVisualElement.customStyle.TryGetValue(uiColor, out Color result))
            {
                return result;
            }
            return Color.white;
        }
    }
}
