/*
 * Drives a scene object that shows a TextMeshPro label over a background, with an optional outline
 * frame, and keeps every visual setting in a JSON-serialized Data record. Awake builds two child
 * objects, a Border mesh and a TextMeshPro text, then calls Initialize. Initialize pushes each
 * stored setting through the matching Change method and wires three signal connectors. Each Change
 * method writes the value into Data first and then to the live component, so saved state and
 * display stay in step. After loading, AfterDeserialization finds the child components again and
 * reapplies everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using UnityEngine.UI;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
	public class TextObjectData : ScreenData
	{
		/// <summary>
		/// Holds all persisted state; SetData replaces it, and AfterDeserialization reapplies it to
		/// the children.
		/// </summary>
		private Data m_Data = new Data();

		protected override DataScreen SubData => m_Data;
		private TMPro.TextMeshPro m_TextMeshPro;
		private TextData m_TextData;
		
		private MeshRenderer m_BorderMeshRenderer;
		private MeshFilter m_BorderMeshFilter;

		public TextData TextData => m_TextData;
		public string TextAssetGuid => m_Data.TextAssetGuid;
		public bool BackgroundEnable => m_Data.BackgroundEnable;
		public string Text => m_Data.Text;
		/// <summary>
		/// Built from a four-element RGBA array on every read, so a stored array shorter than four
		/// throws here.
		/// </summary>
		public Color BackgroundColor => new(m_Data.BackgroundColor[0], m_Data.BackgroundColor[1], m_Data.BackgroundColor[2], m_Data.BackgroundColor[3]);
		public bool Bold => m_Data.Bold;
		public bool Italic => m_Data.Italic;
		public bool Underline => m_Data.Underline;
		public bool Strikethrough => m_Data.Strikethrough;
		public float FontSize => m_Data.FontSize;
		public Color TextColor => new(m_Data.TextColor[0], m_Data.TextColor[1], m_Data.TextColor[2], m_Data.TextColor[3]);
		public HorizontalAlignmentOptions HorizontalAlignment => m_Data.HorizontalAlignment;
		public VerticalAlignmentOptions VerticalAlignment => m_Data.VerticalAlignment;
		public Vector4 Margin => new(m_Data.Margin[0], m_Data.Margin[1], m_Data.Margin[2], m_Data.Margin[3]);
		public string TextKey => m_Data.TextKey;
		public bool UseTextAsset => m_Data.UseTextAsset;
		public bool BorderEnable => m_Data.BorderEnable;
		public Color BorderColor => new(m_Data.BorderColor[0], m_Data.BorderColor[1], m_Data.BorderColor[2], m_Data.BorderColor[3]);
		public float BorderWidth => m_Data.BorderWidth;
		
		public SignalConnector SetTextSignalConnector => m_Data.SetTextSignalConnector;
		public SignalConnector SetBackgroundColorSignalConnector => m_Data.SetBackgroundColorSignalConnector;
		public SignalConnector SetTextColorSignalConnector => m_Data.SetTextColorSignalConnector;
		
		protected override void Awake()
		{
			base.Awake();

			// Border is created before the TextMeshPro child, so it is the first non-root
			// MeshFilter and MeshRenderer that AfterDeserialization finds when it searches the
			// children again. The small negative z offset separates it from the background on the
			// root.
			GameObject borderObject = new("Border");
			borderObject.transform.parent = transform;
			borderObject.transform.localPosition = new Vector3(0, 0, -0.0001f);
			borderObject.transform.localRotation = Quaternion.identity;
			m_BorderMeshRenderer = borderObject.AddComponent<MeshRenderer>();
			m_BorderMeshFilter = borderObject.AddComponent<MeshFilter>();
			
			// SetPixels fills rows from the bottom up, so this gives a 4x4 opaque ring around a
			// transparent 2x2 centre. GenerateBorderMesh maps its inner vertices to UV 0.25 and
			// 0.75, so the side strips sample the opaque edge and the centre quad samples the
			// transparent pixels.
			Color[] colors = new[] {
				Color.white,Color.white,Color.white,Color.white, Color.white,
				new Color(1,1,1,0),new Color(1,1,1,0),
				Color.white,Color.white,
				new Color(1,1,1,0),new Color(1,1,1,0),
				Color.white,Color.white, Color.white,Color.white, Color.white,
			};
			Texture2D circleTexture = new(4,4);
			// Point filtering keeps the edge between opaque and transparent pixels sharp instead
			// of blending it across the strip.
			circleTexture.filterMode = FilterMode.Point;
			circleTexture.SetPixels(colors);
			circleTexture.Apply();

			Material material = MaterialHelper.CreateURPSimpleLitMaterial();
			material.SetTexture("_BaseMap", circleTexture);
			// Transparent surface mode is what lets the clear centre pixels show the background
			// and text through the frame.
			MaterialHelper.SetSurfaceType(material, MaterialHelper.SurfaceType.Transparent);
			
			m_BorderMeshRenderer.sharedMaterial = material;
			
			GameObject textObject = new("TextMeshPro");
			textObject.transform.parent = transform;
			textObject.transform.localPosition = Vector3.zero;
			textObject.transform.localRotation = Quaternion.identity;
			m_TextMeshPro = textObject.AddComponent<TextMeshPro>();
			
			Initialize();
		}
		
		public override DataBase GetData()
		{
			return m_Data;
		}

		public override void SetData(DataBase data)
		{
			// The as-cast gives null for any DataBase that is not this Data type. Nothing is
			// reapplied here, since that is left to AfterDeserialization.
			m_Data = data as Data;
		}
		
		public override void AfterDeserialization()
		{
			base.AfterDeserialization();

			// References to the children may be unset after loading, so they are looked up from
			// the hierarchy instead of being rebuilt.
			if (m_TextMeshPro == null)
			{
				m_TextMeshPro = GetComponentInChildren<TextMeshPro>();
			}
			
			if (m_BorderMeshFilter == null)
			{
				foreach (MeshFilter meshFilter in GetComponentsInChildren<MeshFilter>())
				{
					// Skips components on the root, which belong to the background, and takes the
					// first child match.
					if (meshFilter.gameObject == gameObject)
						continue;

					m_BorderMeshFilter = meshFilter;
					break;
				}
			}
			
			if (m_BorderMeshRenderer == null)
			{
				foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
				{
					if (meshRenderer.gameObject == gameObject)
						continue;

					m_BorderMeshRenderer = meshRenderer;
					break;
				}
			}

			// Initialize starts coroutines through the Change methods, and Unity cannot start a
			// coroutine on an inactive GameObject.
			if (gameObject.activeInHierarchy)
			{
				Initialize();
			}
		}

		public override void ChangeWidth(float width, bool ignoreScreenType = false)
		{
			base.ChangeWidth(width, ignoreScreenType);
			// Rebuilds the frame from the new width and the current Height.
			GenerateBorderMesh(width, Height, m_Data.BorderWidth);
			// Sets the text rect to width/2 so it centres over a frame that spans 0 to width. The
			// rect's z of -0.01 lies beyond the border's -0.0001.
			m_TextMeshPro.rectTransform.localPosition = new Vector3(width/2, m_TextMeshPro.rectTransform.localPosition.y, -0.01f);
			m_TextMeshPro.rectTransform.sizeDelta = new Vector2(width, m_TextMeshPro.rectTransform.sizeDelta.y);
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public override void ChangeHeight(float height, bool ignoreScreenType = false)
		{
			base.ChangeHeight(height, ignoreScreenType);
			GenerateBorderMesh(Width, height, m_Data.BorderWidth);
			m_TextMeshPro.rectTransform.localPosition = new Vector3(m_TextMeshPro.rectTransform.localPosition.x, height/2, -0.01f);
			m_TextMeshPro.rectTransform.sizeDelta = new Vector2(m_TextMeshPro.rectTransform.sizeDelta.x, height);
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeBorderVisibility(bool state)
		{
			m_Data.BorderEnable = state;
			// Only hides the renderer; the mesh and colour are kept for when the border is shown
			// again.
			m_BorderMeshRenderer.enabled = state;
		}

		public void ChangeBorderColor(Color color)
		{
			m_Data.BorderColor = new float[] { color.r, color.g, color.b ,color.a };
			// Renderer.material gives this renderer its own material copy, so the tint does not
			// reach the shared material assigned in Awake.
			m_BorderMeshRenderer.material.SetColor("_BaseColor", color);
		}

		public void ChangeBorderWidth(float width)
		{
			m_Data.BorderWidth = width;
			GenerateBorderMesh(Width, Height, m_Data.BorderWidth);
		}

		public void SetText(string text)
		{
			ChangeText(text);
		}

		public void SetAssetText(string key)
		{
			// The key is stored even when it is empty or no TextData is loaded yet, so Initialize
			// can resolve it later.
			m_Data.TextKey = key;
			
			if(string.IsNullOrEmpty(m_Data.TextKey))
				return;

			if (TextData == null)
				return;
			
			ChangeText(TextData.GetText(key));
		}

		public void SetDefaultAssetText()
		{
			// Needs a loaded TextData whose library has at least one entry; First throws when the
			// library is empty.
			var key = TextData.TextLibrary.First().Key;
			m_Data.TextKey = key;
			m_Data.UseTextAsset = true;
			ChangeText(TextData.GetText(key));
		}

		public void SetAsset(Guid id)
		{
			m_Data.TextAssetGuid = id.ToString();
			// A null or empty result clears TextData, and SetAssetText then returns without
			// changing the text.
			var asset = GetObjectFromAssetGuid<string>(m_Data.TextAssetGuid);

			if (string.IsNullOrEmpty(asset))
			{
				m_TextData = null;
			}
			else
			{
				m_TextData = new TextData();
				m_TextData.AssignValue(asset);
			}
		}

		public void SetUseAsset(bool useAsset)
		{
			// Only sets the flag; the asset text is applied during the next Initialize.
			m_Data.UseTextAsset = useAsset;
		}

		public void ChangeBackgroundVisibility(bool state)
		{
			m_Data.BackgroundEnable = state;
			// Uses the background renderer that belongs to the base class, on the root object.
			m_MeshRenderer.enabled = state;
		}

		public void ChangeBackgroundColor(Color color)
		{
			m_Data.BackgroundColor = new float[] { color.r, color.g, color.b ,color.a };
			m_MeshRenderer.material.SetColor("_BaseColor", color);
		}

		public void ChangeBackgroundTexture(Texture2D texture)
		{
		}
		
		public void ChangeText(string text)
		{
			m_Data.Text = text;
			m_TextMeshPro.text = text;
			// The displayed text is refreshed now and again a frame later through the coroutine.
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeTextFontStyleBold(bool state)
		{
			m_Data.Bold = state;
			ApplyFontStyle();
		}

		public void ChangeTextFontStyleItalic(bool state)
		{
			m_Data.Italic = state;
			ApplyFontStyle();
		}
		public void ChangeTextFontStyleUnderline(bool state)
		{
			m_Data.Underline = state;
			ApplyFontStyle();
		}
		public void ChangeTextFontStyleStrikethrough(bool state)
		{
			m_Data.Strikethrough = state;
			ApplyFontStyle();
		}

		public void ChangeFontSize(float size)
		{
			m_Data.FontSize = size;
			m_TextMeshPro.fontSize = size;
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeTextColor(Color color)
		{
			m_Data.TextColor = new float[] { color.r, color.g, color.b ,color.a };
			m_TextMeshPro.color = color;
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeAligmentHorizontal(HorizontalAlignmentOptions horizontalAlignment)
		{
			m_Data.HorizontalAlignment = horizontalAlignment;
			m_TextMeshPro.horizontalAlignment = horizontalAlignment;
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeAligmentVertical(VerticalAlignmentOptions verticalAlignment)
		{
			m_Data.VerticalAlignment = verticalAlignment;
			m_TextMeshPro.verticalAlignment = verticalAlignment;
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		public void ChangeTextMargin(Vector4 margin)
		{
			m_Data.Margin = new float[] { margin.x, margin.y, margin.z ,margin.w };
			m_TextMeshPro.margin = margin;
			StartCoroutine(RefreshTextMeshProCoroutine());
		}

		/// <summary>
		/// Turning TextMeshPro off and on makes it rebuild its mesh. The yield repeats this one
		/// frame later, so changes made in the same frame are picked up too.
		/// </summary>
		private IEnumerator RefreshTextMeshProCoroutine()
		{
			m_TextMeshPro.enabled = false;
			m_TextMeshPro.enabled = true;

			yield return null;
			
			m_TextMeshPro.enabled = false;
			m_TextMeshPro.enabled = true;
		}
		
		/// <summary>
		/// Called from Awake and from AfterDeserialization. The size calls come first so the border
		/// mesh and text rect exist before colours and text are applied.
		/// </summary>
		private void Initialize()
		{
			ChangeWidth(Width);
			ChangeHeight(Height);

			ChangeBackgroundVisibility(m_Data.BackgroundEnable);
			ChangeBackgroundColor(new Color(m_Data.BackgroundColor[0], m_Data.BackgroundColor[1], m_Data.BackgroundColor[2], m_Data.BackgroundColor[3]));
			ChangeBackgroundTexture(null);

			ChangeBorderVisibility(m_Data.BorderEnable);
			ChangeBorderColor(new Color(m_Data.BorderColor[0], m_Data.BorderColor[1], m_Data.BorderColor[2], m_Data.BorderColor[3]));
			
			ChangeText(m_Data.Text);
			ChangeTextColor(new Color(m_Data.TextColor[0], m_Data.TextColor[1], m_Data.TextColor[2], m_Data.TextColor[3]));
			ChangeFontSize(m_Data.FontSize);
			ChangeAligmentHorizontal(m_Data.HorizontalAlignment);
			ChangeAligmentVertical(m_Data.VerticalAlignment);
			ChangeTextMargin(new Vector4(m_Data.Margin[0], m_Data.Margin[1], m_Data.Margin[2], m_Data.Margin[3]));
			
			ApplyFontStyle();
			
			// With UseTextAsset set, the stored Text shown above is replaced by the asset text.
			// Guid.Parse throws when TextAssetGuid is empty or malformed, as it is by default.
			if (m_Data.UseTextAsset)
			{
				SetAsset(Guid.Parse(m_Data.TextAssetGuid));
				SetAssetText(m_Data.TextKey);				
			}
			
			// Removing each handler before adding it keeps one subscription even though Initialize
			// runs more than once on the same Data.
			m_Data.SetTextSignalConnector.IncomingStringActions -= ChangeTextFromSignal;
			m_Data.SetTextSignalConnector.IncomingStringActions += ChangeTextFromSignal;
			m_Data.SetTextSignalConnector.Setup();
			
			m_Data.SetBackgroundColorSignalConnector.IncomingColorActions -= ChangeBackgroundColorFromSignal;
			m_Data.SetBackgroundColorSignalConnector.IncomingColorActions += ChangeBackgroundColorFromSignal;
			m_Data.SetBackgroundColorSignalConnector.Setup();
			
			m_Data.SetTextColorSignalConnector.IncomingColorActions -= ChangeTextColorFromSignal;
			m_Data.SetTextColorSignalConnector.IncomingColorActions += ChangeTextColorFromSignal;
			m_Data.SetTextColorSignalConnector.Setup();
		}

		/// <summary>
		/// The signal's previous value is ignored; only the new value is applied.
		/// </summary>
		private void ChangeTextFromSignal(string oldValue, string newValue)
		{
			ChangeText(newValue);
		}
		
		private void ChangeBackgroundColorFromSignal(Color oldValue, Color newValue)
		{
			ChangeBackgroundColor(newValue);
		}
		
		private void ChangeTextColorFromSignal(Color oldValue, Color newValue)
		{
			ChangeTextColor(newValue);
		}
		
		/// <summary>
		/// Combines the four flags into one TMP style mask, starting from Normal. For example, Bold
		/// and Underline set give Bold | Underline, so turning one flag off leaves the others in
		/// place.
		/// </summary>
		private void ApplyFontStyle()
		{
			FontStyles style = FontStyles.Normal;
			if (m_Data.Bold)
				style |= FontStyles.Bold;
			if (m_Data.Italic)
				style |= FontStyles.Italic;
			if (m_Data.Underline)
				style |= FontStyles.Underline;
			if (m_Data.Strikethrough)
				style |= FontStyles.Strikethrough;
			
			m_TextMeshPro.fontStyle = style;
			
			StartCoroutine(RefreshTextMeshProCoroutine());
		}
		
		private void GenerateBorderMesh(float width, float height, float borderWidth)
		{
			// Border width is stored in hundredths of a unit. For example, width 2, height 1 and
			// borderWidth 5 give bw 0.05, and inner corners from (0.05, 0.05) to (1.95, 0.95). If
			// bw is more than half the width or height, the inner corners cross over.
			float bw = borderWidth / 100;
			
			Mesh mesh = new Mesh();

			// Vertices 0 to 3 are the outer rectangle and 4 to 7 are the same corners inset by bw.
			Vector3[] vertices = {
				new Vector3(0, 0, 0), // 0 
				new Vector3(width, 0, 0), // 1 
				new Vector3(width, height, 0), // 2 
				new Vector3(0, height, 0), // 3 
				new Vector3(bw, bw, 0), // 4 
				new Vector3(width-bw, bw, 0), // 5 
				new Vector3(width-bw, height-bw, 0), // 6 
				new Vector3(bw, height-bw, 0) // 7 
				};
			mesh.vertices = vertices;


			// Four strips between the outer and inner rectangles, plus a centre quad that the
			// texture makes transparent.
			int[] indices =
			{
				// Y-
				0, 5, 1,
				5, 0, 4,
				// X+
				1, 5, 2,
				5, 6, 2,
				// Y+
				7, 2, 6,
				2, 7, 3,
				// X-
				7, 0, 3,
				0, 7, 4,
				// Center
				4, 6, 5,
				6, 4, 7
			};
			mesh.triangles = indices;

			// Every vertex normal points along -z, matching the flat quad lying in the XY plane.
			Vector3[] normals = {
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward,
				-Vector3.forward
			};
			mesh.normals = normals;

			Vector2[] uv =
			{
				new Vector2(0, 0),
				new Vector2(1, 0),
				new Vector2(1, 1),
				new Vector2(0, 1),
				new Vector2(0.25f, 0.25f),
				new Vector2(0.75f, 0.25f),
				new Vector2(0.75f, 0.75f),
				new Vector2(0.25f, 0.75f)
			};
			mesh.uv = uv;
			
			// Each call assigns a newly built Mesh, replacing the one used before.
			m_BorderMeshFilter.sharedMesh = mesh;
		}

		/// <summary>
		/// Serialized with Newtonsoft.Json under the JsonProperty names, so renaming a property
		/// changes the saved format. TextKey is stored as m_TextAssetKey. Colour arrays are RGBA
		/// and Margin is x, y, z, w, and each must have four elements because readers index them up
		/// to 3.
		/// </summary>
		private class Data : DataScreen
		{
			[JsonProperty("m_TextAssetGuid")]
			private string m_TextAssetGuid = "";
			[JsonProperty("m_TextAssetKey")]
			private string m_TextKey = "";
			[JsonProperty("m_UseTextAsset")]
			private bool m_UseTextAsset = false;

			[JsonProperty("m_BackgroundColor")]
			private float[] m_BackgroundColor = new float[] {0.1647059f, 0.1647059f, 0.1647059f, 1 };
			[JsonProperty("m_BackgroundEnable")]
			private bool m_BackgroundEnable = true;

			[JsonProperty("m_Text")]
			private string m_Text = "Sample Text";
			[JsonProperty("m_Bold")]
			private bool m_Bold = false;
			[JsonProperty("m_Italic")]
			private bool m_Italic = false;
			[JsonProperty("m_Underline")]
			private bool m_Underline = false;
			[JsonProperty("m_Strikethrough")]
			private bool m_Strikethrough = false;
			/// <summary>
			/// Font size is in TextMeshPro units and is applied directly to fontSize.
			/// </summary>
			[JsonProperty("m_FontSize")]
			private float m_FontSize = 1;
			[JsonProperty("m_TextColor")]
			private float[] m_TextColor = new float[] {0.7098039f, 0.7098039f, 0.7098039f, 1 };
			[JsonProperty("m_HorizontalAlignment")]
			private HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Center;
			[JsonProperty("m_VerticalAlignment")]
			private VerticalAlignmentOptions m_VerticalAlignment = VerticalAlignmentOptions.Middle;
			/// <summary>
			/// Passed to TextMeshPro.margin as a Vector4 of left, top, right and bottom.
			/// </summary>
			[JsonProperty("m_Margin")]
			private float[] m_Margin = new float[] {0.05f, 0.05f, 0.05f, 0.05f };

			[JsonProperty("m_BorderEnable")]
			private bool m_BorderEnable = false;
			[JsonProperty("m_BorderColor")]
			private float[] m_BorderColor = new float[] { 1, 1, 1, 1};
			/// <summary>
			/// In hundredths of a unit; see GenerateBorderMesh.
			/// </summary>
			[JsonProperty("m_BorderWidth")]
			private float m_BorderWidth = 1;
			
			/// <summary>
			/// Each connector is built with an incoming value type matching its handler: String for
			/// text, Color for the two colours.
			/// </summary>
			[JsonProperty("m_SetTextSignalConnector")]
			private SignalConnector m_SetTextSignalConnector = new SignalConnector(SignalTypes.String, SignalTypes.Unknown);
			[JsonProperty("m_SetBackgroundColorSignalConnector")]
			private SignalConnector m_SetBackgroundColorSignalConnector = new SignalConnector(SignalTypes.Color, SignalTypes.Unknown);
			[JsonProperty("m_SetTextColorSignalConnector")]
			private SignalConnector m_SetTextColorSignalConnector = new SignalConnector(SignalTypes.Color, SignalTypes.Unknown);

			public string TextAssetGuid { get => m_TextAssetGuid; set => m_TextAssetGuid = value; }
			public string TextKey { get => m_TextKey; set => m_TextKey = value; }
			public bool UseTextAsset { get => m_UseTextAsset; set => m_UseTextAsset = value; }
			public float[] BackgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
			public bool BackgroundEnable { get => m_BackgroundEnable; set => m_BackgroundEnable = value; }
			public string Text { get => m_Text; set => m_Text = value; }
			public bool Bold { get => m_Bold; set => m_Bold = value; }
			public bool Italic { get => m_Italic; set => m_Italic = value; }
			public bool Underline { get => m_Underline; set => m_Underline = value; }
			public bool Strikethrough { get => m_Strikethrough; set => m_Strikethrough = value; }
			public float FontSize { get => m_FontSize; set => m_FontSize = value; }
			public float[] TextColor { get => m_TextColor; set => m_TextColor = value; }
			public HorizontalAlignmentOptions HorizontalAlignment { get => m_HorizontalAlignment; set => m_HorizontalAlignment = value; }
			public VerticalAlignmentOptions VerticalAlignment { get => m_VerticalAlignment; set => m_VerticalAlignment = value; }
			public float[] Margin { get => m_Margin; set => m_Margin = value; }
			public bool BorderEnable { get => m_BorderEnable; set => m_BorderEnable = value; }
			public float[] BorderColor { get => m_BorderColor; set => m_BorderColor = value; }
			public float BorderWidth { get => m_BorderWidth; set => m_BorderWidth = value; }
			public SignalConnector SetTextSignalConnector => m_SetTextSignalConnector;
			public SignalConnector SetBackgroundColorSignalConnector => m_SetBackgroundColorSignalConnector;
			public SignalConnector SetTextColorSignalConnector  => m_SetTextColorSignalConnector;
		}
	}
	
}
