// Stand-in for TextMeshPro (TMPro.TMP_Text, TextMeshPro, TMP_InputField and their enums): not its code, only the members this project calls.
using System;
using UnityEngine;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, Strikethrough = 8 }

    public enum HorizontalAlignmentOptions { Center }

    public enum VerticalAlignmentOptions { Middle }

    /// <summary>
    /// Text settings are only stored; nothing is drawn.
    /// </summary>
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
        public Color color { get; set; }
        public float fontSize { get; set; }
        public float fontSizeMin { get; set; }
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public HorizontalAlignmentOptions horizontalAlignment { get; set; }
        public VerticalAlignmentOptions verticalAlignment { get; set; }
        public Vector4 margin { get; set; }
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    [RequireComponent(typeof(RectTransform))]
    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
