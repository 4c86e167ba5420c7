/*
 * Builds and drives a pushable button in one of two looks: flat sprites with an icon and
 * TextMeshPro label (UIMode), or a pair of imported 3D models for the top and bottom (MeshMode).
 * InitButton destroys the old children and rebuilds the hierarchy: a Button scaled by
 * ButtonDimensions, a ButtonBase holding the foreground, background, icon, text and top model, and
 * a ButtonBottom holding the bottom sprite and bottom model. It also wires a ButtonPhysics
 * component whose click, toggle and held callbacks write to the clicked signal connector and play
 * a sound. All persisted settings live in the nested Data object, which GetData and SetData hand
 * to the serialization layer. After SetData, AfterDeserialization has to run to rebuild the
 * children and reapply mode, push mode, signal setup and sound. Children sit under the scaled
 * Button, so many sizes and offsets are divided by ButtonDimensions to stay in world units.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using Newtonsoft.Json;
using GarreDex.Core.AssetManagment;
using GLTFast;
using UnityEngine.UI;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    /// <summary>
    /// Awake builds the full hierarchy from the Data that is current at that moment (the field
    /// defaults unless data was assigned earlier), so the component has working children before
    /// AfterDeserialization rebuilds them.
    /// </summary>
    public class ButtonData : DataComponentBase, IInteractable
    {
        public const float STANDARD_WIDTH = 1.0f;
        public const float STANDARD_HEIGHT = 1.0f;

        /// <summary>
        /// The icon and text renderers use the Foreground layer with sorting order 1, and the
        /// background sprite uses the Background layer. The label and icon draw above the fill as
        /// long as the project orders Foreground after Background.
        /// </summary>
        private const string FOREGROUND_SORTING_LAYER_NAME = "Foreground";
        private const string BACKGROUND_SORTING_LAYER_NAME = "Background";

        /// <summary>
        /// Names given to the GameObjects that InitButton, SetModelTop and SetModelBottom create.
        /// The root object is renamed to PARENT_GAME_OBJECT_NAME on every rebuild.
        /// </summary>
        private const string BUTTON_GAME_OBJECT_NAME = "Button";
        private const string PARENT_GAME_OBJECT_NAME = "ButtonParent";

        private const string BUTTON_BASE_GAME_OBJECT_NAME = "ButtonBase";
        private const string BUTTON_FOREGROUND_GAME_OBJECT_NAME = "BaseForeground";
        private const string BUTTON_ICON_GAME_OBJECT_NAME = "Icon";
        private const string BACKGROUND_GAME_OBJECT_NAME = "BaseBackground";
        private const string TEXT_GAME_OBJECT_NAME = "Text";

        private const string BOTTOM_GAME_OBJECT_NAME = "ButtonBottom";
        private const string BOTTOM_RENDERER_GAME_OBJECT_NAME = "BottomRenderer";

        private const string MODEL_TOP_GAME_OBJECT_NAME = "ModelTop";
        private const string MODEL_BOTTOM_GAME_OBJECT_NAME = "ModelBottom";

        private const string DIMENSIONS_GIZMO_GAME_OBJECT_NAME = "DimensionsGizmo";

        /// <summary>
        /// Created by InitButton on the Button object. ChangePushMode and ChangeButtonDimensions
        /// call it without a null check, so they rely on InitButton having run first, which Awake
        /// ensures.
        /// </summary>
        [JsonIgnore]
        private ButtonPhysics m_ButtonPhysics;

        /// <summary>
        /// Its localScale equals ButtonDimensions, and every child that has to keep world-unit
        /// sizes divides by those dimensions to cancel that scale.
        /// </summary>
        [JsonIgnore]
        private Transform m_Button;

        /// <summary>
        /// The touch base handed to ButtonPhysics. It is the parent of the foreground, background
        /// and top model, and the reference point the top model is snapped to.
        /// </summary>
        [JsonIgnore]
        private Transform m_Base;

        /// <summary>
        /// Placed one local unit forward under the Button, which the Button scale turns into
        /// ButtonDimensions.z. With the default depth of 0.05 it sits 0.05 units behind the base,
        /// before any root scale.
        /// </summary>
        [JsonIgnore]
        private Transform m_Bottom;

        /// <summary>
        /// Starts as the trigger BoxCollider from SetBoxCollider. SetCollider replaces it with the
        /// top model's convex MeshCollider, or sets it to null when the model has no mesh.
        /// AlignModelWithColliderToReference reads it cast to MeshCollider.
        /// </summary>
        [JsonIgnore]
        private Collider m_Collider;

        /// <summary>
        /// Set only by OnInspectorOpened and OnInspectorClosed. ShowDimensionsGizmo hides the gizmo
        /// whenever this is false, whatever value it is asked to show.
        /// </summary>
        [JsonIgnore]
        private bool m_IsInspectorOpen = false;

        [JsonIgnore]
        private Transform m_Foreground;

        [JsonIgnore]
        private Transform m_Background;

        [JsonIgnore]
        private Transform m_BottomRenderer;

        [JsonIgnore]
        private SpriteRenderer m_IconSpriteRenderer;

        [JsonIgnore]
        private SpriteRenderer m_BackgroundSpriteRenderer;

        [JsonIgnore]
        private SpriteRenderer m_BottomSpriteRenderer;

        [JsonIgnore]
        private TextMeshPro m_TextMeshPro;

        [JsonIgnore]
        private Transform m_ModelTop;

        [JsonIgnore]
        private Transform m_ModelBottom;

        /// <summary>
        /// Baseline scale of the bottom model, captured at the end of SetModelBottom after fitting.
        /// ChangeUserScaleFactorModelBottom multiplies this baseline rather than the current scale,
        /// so factors do not compound: with baseline 0.4, factor 2 gives 0.8, and a later factor 3
        /// gives 1.2, not 2.4.
        /// </summary>
        [JsonIgnore]
        private Vector3 m_ModelBottomLocalScale = Vector3.one;

        /// <summary>
        /// Baseline position of the bottom model after alignment.
        /// ChangeUserPositionOffsetModelBottom adds the user offset to this value, so setting the
        /// same offset twice does not move the model twice.
        /// </summary>
        [JsonIgnore]
        private Vector3 m_ModelBottomLocalPosition = Vector3.zero;

        /// <summary>
        /// A translucent cube covering the button volume. It is visible only in MeshMode while the
        /// inspector is open.
        /// </summary>
        [JsonIgnore]
        private Transform m_DimensionsGizmo;

        [JsonIgnore]
        private AudioSource m_AudioSource;

        /// <summary>
        /// The only state that is serialized, since every scene reference above is JsonIgnore and
        /// rebuilt by InitButton. SetData replaces it with a cast using as, so passing any other
        /// DataBase subtype leaves it null.
        /// </summary>
        private Data m_Data = new Data();

        /// <summary>
        /// Picks which set of children is active. UIMode shows the sprites and text, and MeshMode
        /// shows the loaded top and bottom models. ChangeButtonMode switches between them.
        /// </summary>
        public enum ButtonMode
        {
            UIMode,
            MeshMode
        }

        /// <summary>
        /// Where the icon sits inside the foreground. For the four sides the text takes the
        /// opposite half, and for Center the text is hidden while an icon is set.
        /// </summary>
        public enum IconPlacement
        {
            Center,
            Left,
            Right,
            Top,
            Bottom
        };

        /// <summary>
        /// Button states that ChangeIndicatingColor maps to one of the four stored colors for the
        /// bottom sprite. ButtonPhysics receives ChangeIndicatingColor as its color callback.
        /// </summary>
        public enum IndicatingColor
        {
            Normal,
            Pushed,
            Clicked,
            Deactivated
        }

        /// <summary>
        /// Read-only views of the stored Data values. Changes go through the Change and Set
        /// methods, which also update the live children.
        /// </summary>
        [JsonIgnore]
        public ButtonMode CurrentButtonMode => m_Data.m_ButtonMode;

        [JsonIgnore]
        public ButtonPhysics.PushMode CurrentPushMode => m_Data.m_PushMode;

        [JsonIgnore]
        public Vector3 ButtonDimensions => m_Data.m_ButtonDimensions;

        [JsonIgnore]
        public string AudioAssetGuid => m_Data.m_AudioAssetGuid;

        [JsonIgnore]
        public SignalConnector ClickedSignalConnector => m_Data.m_ClickedSignalConnector;

        [JsonIgnore]
        public bool IsActive => m_Data.m_IsActive;

        [JsonIgnore]
        public float ClickedSoundVolume => m_Data.m_ClickedSoundVolume;

        [JsonIgnore]
        public IconPlacement CurrentIconPlacement => m_Data.m_IconPlacement;

        [JsonIgnore]
        public float IconSize => m_Data.m_IconSize;

        [JsonIgnore]
        public Color IconColor => m_Data.m_IconColor;

        [JsonIgnore]
        public string Text => m_Data.m_Text;


        [JsonIgnore]
        public float TextSize => m_Data.m_TextSize;


        [JsonIgnore]
        public Color TextColor => m_Data.m_TextColor;

        [JsonIgnore]
        public HorizontalAlignmentOptions HorizontalTextAlignment => m_Data.m_HorizontalTextAlignment;

        [JsonIgnore]
        public VerticalAlignmentOptions VerticalTextAlignment => m_Data.m_VerticalTextAlignment;


        [JsonIgnore]
        public string ImageAssetGuid => m_Data.m_ImageAssetGuid;


        [JsonIgnore]
        public Color ButtonBackgroundColor => m_Data.m_ButtonBackgroundColor;


        [JsonIgnore]
        public Color NormalColor => m_Data.m_NormalColor;


        [JsonIgnore]
        public Color PushedColor => m_Data.m_PushedColor;


        [JsonIgnore]
        public Color ClickedColor => m_Data.m_ClickedColor;


        [JsonIgnore]
        public Color DeactivatedColor => m_Data.m_DeactivatedColor;

        [JsonIgnore]
        public float Padding => m_Data.m_Padding;

        [JsonIgnore]
        public float BorderWidth => m_Data.m_BorderWidth;

        [JsonIgnore]
        public string ModelTopAssetGuid => m_Data.m_ModelTopAssetGuid;

        [JsonIgnore]
        public string ModelBottomAssetGuid => m_Data.m_ModelBottomAssetGuid;

        [JsonIgnore]
        public float UserScaleFactorModelBottom => m_Data.m_UserScaleFactorModelBottom;

        [JsonIgnore]
        public Vector3 UserPositionOffsetModelBottom => m_Data.m_UserPositionOffsetModelBottom;

         [JsonIgnore]
        public Vector3 UserRotationModelTop => m_Data.m_UserRotationModelTop;

        [JsonIgnore]
        public Vector3 UserRotationModelBottom => m_Data.m_UserRotationModelBottom;

        /// <summary>
        /// Builds from the current m_Data. Data assigned later through SetData only reaches the
        /// children after AfterDeserialization.
        /// </summary>
        private void Awake()
        {
            InitButton();
        }

        /// <summary>
        /// Returns the live Data instance itself, not a copy, so the caller's edits change this
        /// button's stored values directly.
        /// </summary>
        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        /// <summary>
        /// Both branches rebuild the children and reapply the stored mode, which refreshes the
        /// image and text or reloads the models. If the mode is neither value, the rebuild is
        /// skipped and the children from Awake stay in place. ChangePushMode has to follow
        /// InitButton because the rebuild replaces m_ButtonPhysics with a fresh component.
        /// </summary>
        public override void AfterDeserialization()
        {
            if (CurrentButtonMode == ButtonMode.UIMode)
            {
                InitButton();
                ChangeButtonMode(ButtonMode.UIMode);
            }
            else if (CurrentButtonMode == ButtonMode.MeshMode)
            {
                InitButton();
                ChangeButtonMode(ButtonMode.MeshMode);
            }

            ChangePushMode(CurrentPushMode);

            // The connector is prepared before the sound, and before any click can write to it
            // through the physics callbacks registered in InitButton.
            m_Data.m_ClickedSignalConnector.Setup();
            SetClickedSound(AudioAssetGuid);
        }

        /// <summary>
        /// JSON keys are fixed by JsonProperty, so renaming a field keeps old files readable.
        /// Values missing from a file keep the initializers below, because the object is first
        /// constructed with its defaults.
        /// </summary>
        public class Data : DataBase
        {
            [JsonProperty("m_ButtonMode")]
            public ButtonMode m_ButtonMode;

            [JsonProperty("m_PushMode")]
            public ButtonPhysics.PushMode m_PushMode;

            [JsonProperty("m_AudioAssetGuid")]
            public string m_AudioAssetGuid;

            [JsonProperty("m_IconPlacement")]
            public IconPlacement m_IconPlacement;

            [JsonProperty("m_Text")]
            public string m_Text;

            [JsonProperty("m_ImageAssetGuid")]
            public string m_ImageAssetGuid;

            /// <summary>
            /// Set only by SetTextAsset and reported by GetAssetReferences. No shown method reads
            /// it to fill the label.
            /// </summary>
            [JsonProperty("m_TextAssetGuid")]
            public string m_TextAssetGuid;

            [JsonProperty("m_ModelTopAssetGuid")]
            public string m_ModelTopAssetGuid;

            [JsonProperty("m_ModelBottomAssetGuid")]
            public string m_ModelBottomAssetGuid;


            [JsonProperty("m_IsActive")]
            public bool m_IsActive = true;

            /// <summary>
            /// Default size is 1 by 1 with a depth of 0.05. Any zero component is rejected by
            /// ChangeButtonDimensions, because many scales divide by it.
            /// </summary>
            [JsonProperty("m_ButtonDimensions")]
            public Vector3 m_ButtonDimensions = new Vector3(1, 1, 0.05f);

            [JsonProperty("m_ClickedSoundVolume")]
            public float m_ClickedSoundVolume = 1.0f;

            [JsonProperty("m_IconSize")]
            public float m_IconSize = 0.9f;

            [JsonProperty("m_IconColor")]
            public Color m_IconColor = Color.white;

            [JsonProperty("m_TextSize")]
            public float m_TextSize = 0.9f;

            [JsonProperty("m_HorizontalTextAlignment")]
            public HorizontalAlignmentOptions m_HorizontalTextAlignment = HorizontalAlignmentOptions.Center;

            [JsonProperty("m_VerticalTextAlignment")]
            public VerticalAlignmentOptions m_VerticalTextAlignment = VerticalAlignmentOptions.Middle;

            [JsonProperty("m_TextColor")]
            public Color m_TextColor = Color.white;

            [JsonProperty("m_ButtonBackgroundColor")]
            public Color m_ButtonBackgroundColor = Color.gray;

            [JsonProperty("m_NormalColor")]
            public Color m_NormalColor = Color.white;

            /// <summary>
            /// Stored under the key m_HighlightColor, so files keep that key even though the field
            /// and the state are called Pushed.
            /// </summary>
            [JsonProperty("m_HighlightColor")]
            public Color m_PushedColor = Color.yellow;

            [JsonProperty("m_DeactivatedColor")]
            public Color m_DeactivatedColor = Color.red;

            [JsonProperty("m_ClickedColor")]
            public Color m_ClickedColor = Color.green;

            [JsonProperty("m_Padding")]
            public float m_Padding = 0.1f;

            [JsonProperty("m_BorderWidth")]
            public float m_BorderWidth = 0.05f;

            [JsonProperty("m_UserScaleFactorModelBottom")]
            public float m_UserScaleFactorModelBottom = 1.0f;

            [JsonProperty("m_UserPositionOffsetModelBottom")]
            public Vector3 m_UserPositionOffsetModelBottom = Vector3.zero;

            [JsonProperty("m_AlignedPositionModelTop")]
            public Vector3 m_AlignedPositionModelTop = Vector3.zero;

            [JsonProperty("m_UserRotationModelTop")]
            public Vector3 m_UserRotationModelTop = Vector3.zero;

            [JsonProperty("m_UserRotationModelBottom")]
            public Vector3 m_UserRotationModelBottom = Vector3.zero;

            /// <summary>
            /// The output that click pulses, toggle states and held states are written to as
            /// booleans.
            /// </summary>
            [JsonProperty("m_ClickedSignalConnector")]
            public SignalConnector m_ClickedSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);

            /// <summary>
            /// Collects the non-empty GUID strings in a fixed order: image, text, audio, top model,
            /// bottom model. Duplicates are kept, so a model used for both top and bottom appears
            /// twice. When nothing is set it returns null rather than an empty list.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                var guids = new List<string>();

                if (!string.IsNullOrEmpty(m_ImageAssetGuid))
                {
                    guids.Add(m_ImageAssetGuid);
                }

                if (!string.IsNullOrEmpty(m_TextAssetGuid))
                {
                    guids.Add(m_TextAssetGuid);
                }

                if (!string.IsNullOrEmpty(m_AudioAssetGuid))
                {
                    guids.Add(m_AudioAssetGuid);
                }

                if (!string.IsNullOrEmpty(m_ModelTopAssetGuid))
                {
                    guids.Add(m_ModelTopAssetGuid);
                }

                if (!string.IsNullOrEmpty(m_ModelBottomAssetGuid))
                {
                    guids.Add(m_ModelBottomAssetGuid);
                }

                if (guids.Count > 0)
                {
                    return guids;
                }

                return null;
            }

        }

        #region Assign Data

        #region DataPipeline

        /// <summary>
        /// The mode is stored first because SetImage, SetModelTop and SetModelBottom return early
        /// when m_ButtonMode differs from their own mode. In UIMode the image and text are
        /// reapplied from Data. In MeshMode the sprite children are hidden and both models are
        /// reloaded asynchronously.
        /// </summary>
        public void ChangeButtonMode(ButtonMode buttonMode)
        {
            m_Data.m_ButtonMode = buttonMode;

            if (m_Data.m_ButtonMode == ButtonMode.UIMode)
            {
                m_Foreground?.gameObject.SetActive(true);
                m_Background?.gameObject.SetActive(true);
                // UIMode also reactivates the bottom sprite that MeshMode hid. The indicating
                // color keeps working in both modes, because SetButtonBottomColor only checks for
                // the renderer.
                m_BottomRenderer.gameObject.SetActive(true);

                m_ModelTop?.gameObject.SetActive(false);
                m_ModelBottom?.gameObject.SetActive(false);

                SetImage(ImageAssetGuid);
                SetText(m_Data.m_Text);
                ShowDimensionsGizmo(false);
            }
            else if (m_Data.m_ButtonMode == ButtonMode.MeshMode)
            {
                m_Foreground?.gameObject.SetActive(false);
                m_Background?.gameObject.SetActive(false);
                m_BottomRenderer?.gameObject.SetActive(false);

                m_ModelTop?.gameObject.SetActive(true);
                m_ModelBottom?.gameObject.SetActive(true);

                // SetModelTop and SetModelBottom are async, so the scale and offset are applied
                // once both have finished; the offset call is skipped while either model is missing.
                _ = ApplyUserValuesModelBottomAfter(Task.WhenAll(SetModelTop(m_Data.m_ModelTopAssetGuid), SetModelBottom(m_Data.m_ModelBottomAssetGuid)));
                // Runs right away, without waiting for the models, because the gizmo depends only
                // on the button dimensions. It still stays hidden unless the inspector is open.
                ShowDimensionsGizmo(true);
            }
        }

        /// <summary>
        /// The physics component is switched before the mode is stored, so the stored push mode
        /// matches what ButtonPhysics was last told.
        /// </summary>
        public void ChangePushMode(ButtonPhysics.PushMode pushMode)
        {
            m_ButtonPhysics.ChangePushMode(pushMode);
            m_Data.m_PushMode = pushMode;
        }

        /// <summary>
        /// The value argument only counts in MeshMode while the inspector is open. In UIMode, or
        /// with the inspector closed, the gizmo is hidden even when true is passed.
        /// </summary>
        public void ShowDimensionsGizmo(bool value)
        {
            if(m_Data.m_ButtonMode == ButtonMode.UIMode || !m_IsInspectorOpen)
            {
                m_DimensionsGizmo?.gameObject.SetActive(false);
                return;
            }

            if (value == true)
            {
                m_DimensionsGizmo?.gameObject.SetActive(true);
            }
            else
            {
                m_DimensionsGizmo?.gameObject.SetActive(false);

            }

        }

        public override void OnInspectorClosed()
        {
            m_IsInspectorOpen = false;
            ShowDimensionsGizmo(false);
        }
        public override void OnInspectorOpened()
        {
            m_IsInspectorOpen = true;
            ShowDimensionsGizmo(true);
        }

        #endregion

        /// <summary>
        /// Works only in UIMode and once the icon renderer exists. The icon object's scale of
        /// 1/dimensions cancels the Button scale, so the sprite is sized in world units: dimensions
        /// (2, 1, 0.05) give an icon scale of (0.5, 1, 1). A Texture2D asset is tried first, then a
        /// TextureFrame's texture. If neither yields a texture, SetNoIcon clears the GUID and
        /// centers the text.
        /// </summary>
        public void SetImage(Guid imageAssetId)
        {
            if (m_Data.m_ButtonMode != ButtonMode.UIMode)
            {
                return;
            }

            if (m_IconSpriteRenderer == null)
            {
                return;
            }

            m_IconSpriteRenderer.enabled = true;
            m_IconSpriteRenderer.gameObject.transform.localScale = new Vector3(
                1f / m_Data.m_ButtonDimensions.x, 1f / m_Data.m_ButtonDimensions.y, 1f);

            if (imageAssetId == Guid.Empty)
            {
                SetNoIcon();
                return;
            }

            Texture2D texture = this.GetObjectFromAssetGuid<Texture2D>(imageAssetId);

            if (texture == null)
            {
                // If there is no texture, it might be a texture frame
                var textureFrame = this.GetObjectFromAssetGuid<TextureFrame>(imageAssetId);

                if (textureFrame == null)
                {
                    SetNoIcon();
                    return;
                }

                texture = textureFrame.Texture;

                if (texture == null)
                {
                    SetNoIcon();
                    return;
                }
            }

            // The GUID is stored before SetTextPlacement, because SetTextPlacement decides between
            // a full-size label and a half-size one by reading m_ImageAssetGuid.
            m_Data.m_ImageAssetGuid = imageAssetId.ToString();
            SetTextPlacement(m_Data.m_IconPlacement);

            // This only hides the text for Center. For side placements its visibility is left as
            // is; ChangeIconPlacement and SetText turn it back on.
            if (CurrentIconPlacement == IconPlacement.Center)
            {
                SetTextVisibility(false);
            }

            // Example for a 256x256 texture on a 1x1 button placed Left: ppuX = 256/1*2 = 512 and
            // ppuY = 256, so the larger 512 is used and the sprite spans 0.5 units, half the
            // width. Dividing by the default icon size 0.9 gives about 569, shrinking the sprite
            // to 0.45 units.
            float pixelsPerUnit = GetSpritePixelsPerUnitForIconPlacement(
                m_Data.m_IconPlacement, texture.width, texture.height);

            pixelsPerUnit /= m_Data.m_IconSize; // With high icon size, the texture gets small, so also change the ppu

            m_IconSpriteRenderer.sprite = Sprite.Create(
                texture,
                new Rect(0, 0, texture.width, texture.height),
                GetSpritePivotForIconPlacement(
                    m_Data.m_IconPlacement),
                    pixelsPerUnit);
        }

        /// <summary>
        /// A null or empty string is treated as Guid.Empty, which clears the icon. Guid.Parse
        /// throws a FormatException on any other string that is not a valid GUID.
        /// </summary>
        public void SetImage(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetImage(Guid.Empty);
                return;
            }

            SetImage(Guid.Parse(guidString));
        }

        /// <summary>
        /// The placement is stored even when there is no renderer or image yet, so a later SetImage
        /// uses it. SetImage already hides the text for Center; the else branch below is what shows
        /// the text again when moving from Center to a side.
        /// </summary>
        public void ChangeIconPlacement(IconPlacement iconPlacement)
        {
            m_Data.m_IconPlacement = iconPlacement;

            if (m_IconSpriteRenderer == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(m_Data.m_ImageAssetGuid))
            {
                return;
            }

            SetImage(Guid.Parse(m_Data.m_ImageAssetGuid));
            SetTextPlacement(m_Data.m_IconPlacement);

            if (iconPlacement == IconPlacement.Center)
            {
                SetTextVisibility(false);
            }
            else
            {
                SetTextVisibility(true);
            }
        }

        /// <summary>
        /// Accepts sizes in (0, 1] and ignores others without a message. SetImage is rerun because
        /// both the pivot offset and the pixels-per-unit depend on the icon size. With no image
        /// set, that rerun just clears the icon again.
        /// </summary>
        public void ChangeIconSize(float iconSize)
        {
            if (iconSize <= 0 || iconSize > 1)
            {
                return;
            }

            m_Data.m_IconSize = iconSize;
            SetImage(m_Data.m_ImageAssetGuid);
        }

        public void ChangeIconColor(Color color)
        {
            m_Data.m_IconColor = color;

            if (m_IconSpriteRenderer == null)
            {
                return;
            }

            m_IconSpriteRenderer.color = m_Data.m_IconColor;
        }

        /// <summary>
        /// A 2x2 texture with a pixels-per-unit of max(2, 2) = 2 makes a 1x1 sprite, which fills
        /// the Button's unit square once scaled by the dimensions. The color is stored only after
        /// the renderer check, so it is not saved when the renderer is missing.
        /// </summary>
        public void SetButtonBackgroundColor(Color color)
        {
            if (m_BackgroundSpriteRenderer == null)
            {
                return;
            }

            Texture2D texture = CreateTexture(color, 2, 2);

            float iW = texture.width;
            float iH = texture.height;
            float maxI = Mathf.Max(iW, iH);


            m_BackgroundSpriteRenderer.sprite = Sprite.Create(
                texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                maxI);

            m_Data.m_ButtonBackgroundColor = color;
        }

        /// <summary>
        /// Same 1x1 solid sprite as the background, but the color is not stored. The bottom shows a
        /// transient state color, and the persisted colors are the four state colors in Data.
        /// </summary>
        public void SetButtonBottomColor(Color color)
        {
            if (m_BottomSpriteRenderer == null)
            {
                return;
            }

            Texture2D texture = CreateTexture(color, 2, 2);

            float iW = texture.width;
            float iH = texture.height;
            float maxI = Mathf.Max(iW, iH);

            m_BottomSpriteRenderer.sprite = Sprite.Create(
                texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                maxI);
        }

        /// <summary>
        /// Called by ButtonPhysics through SetChangeIndicatingColor, and by ChangeIsActive and
        /// InitButton. It paints the bottom with the stored color for that state; an unlisted value
        /// leaves the bottom unchanged.
        /// </summary>
        public void ChangeIndicatingColor(IndicatingColor indicatingColor)
        {
            switch (indicatingColor)
            {
                case IndicatingColor.Normal:
                    SetButtonBottomColor(m_Data.m_NormalColor);
                    break;
                case IndicatingColor.Pushed:
                    SetButtonBottomColor(m_Data.m_PushedColor);
                    break;
                case IndicatingColor.Clicked:
                    SetButtonBottomColor(m_Data.m_ClickedColor);
                    break;
                case IndicatingColor.Deactivated:
                    SetButtonBottomColor(m_Data.m_DeactivatedColor);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the normal color repaints right away. The pushed, clicked and deactivated setters
        /// below only store their value, which shows at the next ChangeIndicatingColor call for
        /// that state.
        /// </summary>
        public void ChangeNormalColor(Color color)
        {
            m_Data.m_NormalColor = color;
            SetButtonBottomColor(color);
        }

        public void ChangeDeactivatedColor(Color color)
        {
            m_Data.m_DeactivatedColor = color;
        }

        public void ChangePushedColor(Color color)
        {
            m_Data.m_PushedColor = color;
        }

        public void ChangeClickedColor(Color color)
        {
            m_Data.m_ClickedColor = color;
        }

        /// <summary>
        /// Only Text or TextObject assets are accepted; null or other types are ignored. Only the
        /// GUID is recorded, and the label text is not touched.
        /// </summary>
        public void SetTextAsset(Asset textAsset)
        {
            if (textAsset == null || (
                textAsset.MetaData.AssetType != AssetTypes.Text && textAsset.MetaData.AssetType != AssetTypes.TextObject))
            {
                return;
            }

            m_Data.m_TextAssetGuid = textAsset.MetaData.Id.ToString();
        }

        /// <summary>
        /// The text is stored even without a TextMeshPro, so InitButton followed by
        /// ChangeButtonMode can apply it later. Empty text returns before placement, so its rect
        /// keeps the previous size and position.
        /// </summary>
        public void SetText(string text)
        {
            m_Data.m_Text = text;

            if (m_TextMeshPro == null)
            {
                return;
            }

            m_TextMeshPro.text = text;

            if (string.IsNullOrEmpty(m_Data.m_Text))
            {
                return;
            }

            SetTextPlacement(m_Data.m_IconPlacement);

            // The label is hidden only when the icon is centered and a real, non-empty image GUID
            // is set. Otherwise it is shown so it does not vanish behind a missing icon.
            if (m_Data.m_IconPlacement == IconPlacement.Center &&
                (!string.IsNullOrEmpty(m_Data.m_ImageAssetGuid) &&
                 !(Guid.Parse(m_Data.m_ImageAssetGuid) == Guid.Empty))) // If no image is set, the text remains visible
            {
                SetTextVisibility(false);
            }
            else
            {
                SetTextVisibility(true);
            }
        }

        /// <summary>
        /// Accepts sizes in (0, 1]. The size is applied inside SetTextPlacement, which SetText
        /// reaches only for non-empty text; an empty label picks up the new size once text is set.
        /// </summary>
        public void ChangeTextSize(float textSize)
        {
            if (textSize <= 0 || textSize > 1)
            {
                return;
            }

            m_Data.m_TextSize = textSize;
            SetText(m_Data.m_Text);
        }

        /// <summary>
        /// The alignment and color setters all store the value first and only then check for the
        /// TextMeshPro, so InitButton can call them with stored values before any text exists.
        /// </summary>
        public void ChangeTextAligmentHorizontal(HorizontalAlignmentOptions horizontalAlignment)
        {
            m_Data.m_HorizontalTextAlignment = horizontalAlignment;

            if (m_TextMeshPro == null)
            {
                return;
            }

            m_TextMeshPro.horizontalAlignment = horizontalAlignment;
        }

        public void ChangeTextAligmentVertical(VerticalAlignmentOptions verticalAlignment)
        {
            m_Data.m_VerticalTextAlignment = verticalAlignment;

            if (m_TextMeshPro == null)
            {
                return;
            }

            m_TextMeshPro.verticalAlignment = verticalAlignment;
        }

        public void ChangeTextColor(Color color)
        {
            m_Data.m_TextColor = color;

            if (m_TextMeshPro == null)
            {
                return;
            }

            m_TextMeshPro.color = m_Data.m_TextColor;
        }

        /// <summary>
        /// Accepts values from 0 to 0.5. The foreground, which holds the icon and text, is scaled
        /// to 1 minus the padding in X and Y, keeping Z: padding 0.1 gives 0.9. InitButton calls it
        /// only after m_Foreground is assigned, because the field is dereferenced without a check.
        /// </summary>
        public void ChangePadding(float value)
        {
            if (value < 0 || value > 0.5f)
            {
                return;
            }

            m_Data.m_Padding = value;
            m_Foreground.localScale = new Vector3(1.0f - m_Data.m_Padding,
                1.0f - m_Data.m_Padding, m_Foreground.localScale.z);
        }

        /// <summary>
        /// Accepts values from 0 to 0.5. The bottom sprite is scaled to 1 plus the width: 0.05
        /// gives 1.05, so it shows a 0.025 rim on each side of the base's unit square. InitButton
        /// calls it only after m_BottomRenderer exists.
        /// </summary>
        public void ChangeBorderWidth(float value)
        {
            if (value < 0 || value > 0.5f)
            {
                return;
            }

            m_Data.m_BorderWidth = value;
            m_BottomRenderer.localScale = new Vector3(1.0f + m_Data.m_BorderWidth,
                1.0f + m_Data.m_BorderWidth, m_BottomRenderer.localScale.z);
        }

        /// <summary>
        /// Any zero component is rejected because inverse scales elsewhere divide by it; negative
        /// values are accepted. After rescaling, physics is set up again and text, image and models
        /// are reapplied. Each of those only acts in its own mode, and the bottom model's user
        /// values are applied after both loads finish.
        /// </summary>
        public void ChangeButtonDimensions(Vector3 oldSize, Vector3 newSize)
        {
            if (newSize.x == 0 || newSize.y == 0 || newSize.z == 0)
            {
                return;
            }

            m_Data.m_ButtonDimensions = newSize;
            m_Button.localScale = m_Data.m_ButtonDimensions;
            m_ButtonPhysics.Setup();

            SetText(m_Data.m_Text);
            SetImage(m_Data.m_ImageAssetGuid);

            _ = ApplyUserValuesModelBottomAfter(Task.WhenAll(SetModelTop(m_Data.m_ModelTopAssetGuid), SetModelBottom(m_Data.m_ModelBottomAssetGuid)));
        }

        /// <summary>
        /// An empty GUID or a missing clip only clears the stored GUID and leaves any old clip on
        /// the AudioSource; PlayClickedSound skips playback when the GUID is null. The AudioSource
        /// is added lazily on the first valid clip.
        /// </summary>
        public void SetClickedSound(Guid audioAssetId)
        {
            if (audioAssetId == Guid.Empty)
            {
                SetNoClickedSound();
                return;
            }

            AudioClip audioClip = this.GetObjectFromAssetGuid<AudioClip>(audioAssetId);

            if (audioClip == null)
            {
                SetNoClickedSound();
                return;
            }

            m_Data.m_AudioAssetGuid = audioAssetId.ToString();

            if (m_AudioSource == null)
            {
                m_AudioSource = this.AddOrGetComponent<AudioSource>();
            }
            m_AudioSource.clip = audioClip;
            m_AudioSource.volume = m_Data.m_ClickedSoundVolume;
        }

        /// <summary>
        /// A null or empty string clears the sound. Guid.Parse throws on malformed input.
        /// </summary>
        public void SetClickedSound(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                SetClickedSound(Guid.Empty);
                return;
            }

            SetClickedSound(Guid.Parse(guidString));
        }

        /// <summary>
        /// Tells physics about the new state when it exists, then paints Normal or Deactivated so
        /// the bottom matches the state at once.
        /// </summary>
        public void ChangeIsActive(bool isActive)
        {
            m_Data.m_IsActive = isActive;

            m_ButtonPhysics?.SetIsActive(m_Data.m_IsActive);
            ChangeIndicatingColor(
                m_Data.m_IsActive ?
                IndicatingColor.Normal :
                IndicatingColor.Deactivated);
        }

        /// <summary>
        /// Accepts volumes in [0, 1]. It is stored even without an AudioSource, and
        /// PlayClickedSound reapplies it before each play.
        /// </summary>
        public void ChangeClickedSoundVolume(float volume)
        {
            if (volume < 0 || volume > 1)
            {
                return;
            }

            m_Data.m_ClickedSoundVolume = volume;

            if (m_AudioSource == null)
            {
                return;
            }

            m_AudioSource.volume = m_Data.m_ClickedSoundVolume;
        }

        /// <summary>
        /// MeshMode only. A prefab GameObject is tried first; otherwise a temporary object is
        /// filled with every scene of a GltfImport and destroyed after copying. When neither asset
        /// exists the temporary object stays empty, GetRenderer fails and SetNoModelTop runs. The
        /// method awaits only on the glTF path, so a prefab load finishes synchronously.
        /// </summary>
        public async Task SetModelTop(Guid modelTopAssetGuid)
        {
            if (m_Data.m_ButtonMode != ButtonMode.MeshMode)
            {
                return;
            }

            if (modelTopAssetGuid == Guid.Empty)
            {
                SetNoModelTop();
                return;
            }

            var gameObject = this.GetObjectFromAssetGuid<GameObject>(modelTopAssetGuid);
            bool instantiatedGltfImport = false;

            if (gameObject == null)
            {
                gameObject = new GameObject(MODEL_TOP_GAME_OBJECT_NAME);

                var gltfImport = this.GetObjectFromAssetGuid<GltfImport>(modelTopAssetGuid);
                if (gltfImport != null)
                {
                    for (int i = 0; i < gltfImport.SceneCount; i++)
                    {
                        await gltfImport.InstantiateSceneAsync(gameObject.transform, i);
                    }
                    Model3DHelper.AdjustInstantiatedGltfImport(gameObject);
                }

                instantiatedGltfImport = true;
            }

            // The GUID is stored before the model is validated. A model that fails GetRenderer has
            // it cleared again by SetNoModelTop.
            m_Data.m_ModelTopAssetGuid = modelTopAssetGuid.ToString();

            // Delete old model
            Destroy(m_ModelTop?.gameObject);
            m_ModelTop = null;

            // The copy starts at the base's origin with a scale of 1/dimensions. Rotation,
            // fitting, a new collider and alignment follow, in that order.
            var instance = InstantiateModel(gameObject, m_Base, MODEL_TOP_GAME_OBJECT_NAME);

            if (instantiatedGltfImport)
            {
                Destroy(gameObject);
            }

            string message = "";
            var rend = GetRenderer(instance, ref message);

            if (rend == null)
            {
                Destroy(instance.gameObject);
                SetNoModelTop();

                return;
            }

            // Model gets rotated before snapping
            // Rotate needs to be involved during snapping, otherwise the rotation messes up a previously aligned button model
            rend.gameObject.transform.localRotation = Quaternion.Euler(m_Data.m_UserRotationModelTop);

            // The model's own collider is removed so that SetCollider can attach a fresh convex
            // trigger built from the mesh. That collider becomes the button's collider in
            // MeshMode.
            var collider = rend.gameObject.GetComponent<Collider>();

            if (collider != null)
            {
                Destroy(collider);
            }
            ScaleFitModelXY(instance, rend);
            SetCollider(rend);

            m_ModelTop = instance;

            // Alignment uses the new MeshCollider's bounds, so it has to run after SetCollider has
            // assigned m_Collider.
            AlignModelWithColliderToReference(m_Collider as MeshCollider, m_ModelTop, m_Base);

            // A bottom model that SetModelBottom or SetNoModelTop hid is shown again once a top
            // exists.
            if (m_ModelBottom != null)
            {
                m_ModelBottom.gameObject.SetActive(true);
            }
        }

        public Task SetModelTop(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                return SetModelTop(Guid.Empty);
            }

            return SetModelTop(Guid.Parse(guidString));
        }

        /// <summary>
        /// Same loading path as SetModelTop. The bottom keeps no collider and is aligned by its
        /// renderer bounds under ButtonBottom. It is hidden while there is no top model, and its
        /// fitted scale and position are saved as the baselines for the user scale and offset.
        /// </summary>
        public async Task SetModelBottom(Guid modelBottomAssetGuid)
        {
            if (m_Data.m_ButtonMode != ButtonMode.MeshMode)
            {
                return;
            }

            if (modelBottomAssetGuid == Guid.Empty)
            {
                SetNoModelBottom();
                return;
            }

            var gameObject = this.GetObjectFromAssetGuid<GameObject>(modelBottomAssetGuid);
            bool deleteGameObjectAfterInstance = false;

            if (gameObject == null)
            {
                gameObject = new GameObject(MODEL_BOTTOM_GAME_OBJECT_NAME);

                var gltfImport = this.GetObjectFromAssetGuid<GltfImport>(modelBottomAssetGuid);
                if (gltfImport != null)
                {
                    for (int i = 0; i < gltfImport.SceneCount; i++)
                    {
                        await gltfImport.InstantiateSceneAsync(gameObject.transform, i);
                    }
                    Model3DHelper.AdjustInstantiatedGltfImport(gameObject);
                }

                deleteGameObjectAfterInstance = true;
            }

            m_Data.m_ModelBottomAssetGuid = modelBottomAssetGuid.ToString();

            // Delete old model
            Destroy(m_ModelBottom?.gameObject);
            m_ModelBottom = null;

            var instance = InstantiateModel(gameObject, m_Bottom, MODEL_BOTTOM_GAME_OBJECT_NAME);

            if (deleteGameObjectAfterInstance)
            {
                Destroy(gameObject);
            }

            string message = "";
            var rend = GetRenderer(instance, ref message);

            if (rend == null)
            {
                Destroy(instance.gameObject);
                SetNoModelBottom();

                return;
            }

            var collider = rend.gameObject.GetComponent<Collider>();

            if (collider != null)
            {
                Destroy(collider);
            }

            // Model gets rotated before snapping
            // Rotate needs to be involved during snapping, otherwise the rotation messes up a previously aligned button model
            rend.gameObject.transform.localRotation = Quaternion.Euler(m_Data.m_UserRotationModelBottom);
            ScaleFitModelXY(instance, rend);

            m_ModelBottom = instance;
            AlignModelToReference(m_ModelBottom, m_Bottom, rend);

            // A bottom without a top stays hidden; SetModelTop reactivates it when a top arrives.
            if (m_ModelTop == null)
            {
                m_ModelBottom.gameObject.SetActive(false);
            }

            m_ModelBottomLocalScale = m_ModelBottom.localScale;
            m_ModelBottomLocalPosition = m_ModelBottom.localPosition;
        }

        public Task SetModelBottom(string guidString)
        {
            if (string.IsNullOrEmpty(guidString))
            {
                return SetModelBottom(Guid.Empty);
            }

            return SetModelBottom(Guid.Parse(guidString));
        }

        /// <summary>
        /// Factors below 0.001 are ignored, which also rules out zero and negatives. Example:
        /// baseline 0.5 and factor 1.5 give a local scale of 0.75.
        /// </summary>
        public void ChangeUserScaleFactorModelBottom(float scale)
        {
            if (scale < 0.001f)
            {
                return;
            }

            m_Data.m_UserScaleFactorModelBottom = scale;

            if (m_ModelBottom == null)
            {
                return;
            }

            m_ModelBottom.localScale = scale * m_ModelBottomLocalScale;
        }

        /// <summary>
        /// Needs both models, since the bottom is hidden without a top. The offset is divided per
        /// axis by the dimensions because the model sits under the scaled Button. With dimensions
        /// (2, 1, 0.05), an X offset of 0.1 becomes 0.05 local, which is 0.1 in world units.
        /// </summary>
        public void ChangeUserPositionOffsetModelBottom(Vector3 offset)
        {
            m_Data.m_UserPositionOffsetModelBottom = offset;

            if (m_ModelBottom == null || m_ModelTop == null)
            {
                return;
            }

            Vector3 asdofi = new Vector3(
                offset.x * 1 / m_Data.m_ButtonDimensions.x,
                offset.y * 1 / m_Data.m_ButtonDimensions.y,
                offset.z * 1 / m_Data.m_ButtonDimensions.z);
            m_ModelBottom.localPosition = m_ModelBottomLocalPosition + asdofi;
        }

        /// <summary>
        /// Angles must lie within -180 to 180 on every axis. The top model is reloaded so the
        /// rotation is applied before fitting and alignment. The returned task is not awaited, so
        /// the reload can still be running when this returns.
        /// </summary>
        public void ChangeUserRotationModelTop(Vector3 rotation)
        {
            if (rotation.x < -180 || rotation.x > 180 ||
                rotation.y < -180 || rotation.y > 180 ||
                rotation.z < -180 || rotation.z > 180)
            {
                return;
            }

            m_Data.m_UserRotationModelTop = rotation;
            SetModelTop(m_Data.m_ModelTopAssetGuid);
        }
        /// <summary>
        /// The bottom model is reloaded with the new rotation, and its user scale and offset are
        /// reapplied once the reload has saved new baselines.
        /// </summary>
        public void ChangeUserRotationModelBottom(Vector3 rotation)
        {
            if (rotation.x < -180 || rotation.x > 180 ||
                rotation.y < -180 || rotation.y > 180 ||
                rotation.z < -180 || rotation.z > 180)
            {
                return;
            }

            m_Data.m_UserRotationModelBottom = rotation;

            _ = ApplyUserValuesModelBottomAfter(SetModelBottom(m_Data.m_ModelBottomAssetGuid));
        }

        /// <summary>
        /// Waiting first matters because the reload replaces the model and its baselines. Applying
        /// scale or offset earlier would act on the old model or old baselines.
        /// </summary>
        private async Task ApplyUserValuesModelBottomAfter(Task modelTask)
        {
            await modelTask;
            ChangeUserScaleFactorModelBottom(m_Data.m_UserScaleFactorModelBottom);
            ChangeUserPositionOffsetModelBottom(m_Data.m_UserPositionOffsetModelBottom);
        }

        #endregion

        /// <summary>
        /// Children removed with Destroy stay until the end of the frame, so the old and new
        /// hierarchy coexist briefly. Settings are applied as each piece is created, because
        /// setters such as ChangePadding and ChangeBorderWidth dereference their transform without
        /// a check.
        /// </summary>
        private void InitButton()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            gameObject.name = PARENT_GAME_OBJECT_NAME;

            // Hierarchy built below: ButtonParent > Button (scaled by dimensions, trigger,
            // kinematic body, physics, gizmo) > ButtonBase (foreground with icon and text,
            // background, ModelTop) and ButtonBottom (BottomRenderer, ModelBottom).
            GameObject button = new GameObject();
            button.name = BUTTON_GAME_OBJECT_NAME;
            button.transform.parent = transform;
            button.transform.localPosition = Vector3.zero;
            button.transform.localRotation = Quaternion.identity;
            button.transform.localScale = m_Data.m_ButtonDimensions;
            m_Button = button.transform;
            // The trigger box is 1x1x3 centered at Z 0.5 in Button space, spanning Z from -1 to 2,
            // and it is scaled by the dimensions like the rest of the Button.
            SetBoxCollider(button);

            // Unity reports trigger events only when a Rigidbody is involved. Making it kinematic
            // and gravity-free keeps physics from moving the button.
            Rigidbody rb = button.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.interpolation = RigidbodyInterpolation.None;
            rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rb.isKinematic = true;

            GameObject buttonBase = new GameObject();
            buttonBase.name = BUTTON_BASE_GAME_OBJECT_NAME;
            buttonBase.transform.parent = button.transform;
            buttonBase.transform.localPosition = Vector3.zero;
            buttonBase.transform.localRotation = Quaternion.identity;
            buttonBase.transform.localScale = Vector3.one;
            m_Base = buttonBase.transform;

            GameObject foreground = new GameObject();
            foreground.name = BUTTON_FOREGROUND_GAME_OBJECT_NAME;
            foreground.transform.parent = buttonBase.transform;
            foreground.transform.localPosition = Vector3.zero;
            foreground.transform.localRotation = Quaternion.identity;
            foreground.transform.localScale = Vector3.one;
            m_Foreground = foreground.transform;
            ChangePadding(m_Data.m_Padding);

            GameObject background = new GameObject();
            background.name = BACKGROUND_GAME_OBJECT_NAME;
            background.transform.parent = buttonBase.transform;
            background.transform.localPosition = Vector3.zero;
            background.transform.localRotation = Quaternion.identity;
            background.transform.localScale = Vector3.one;
            m_Background = background.transform;

            GameObject iconGameObject = new GameObject();
            iconGameObject.name = BUTTON_ICON_GAME_OBJECT_NAME;
            iconGameObject.transform.parent = foreground.transform;
            iconGameObject.transform.localPosition = Vector3.zero;
            iconGameObject.transform.localRotation = Quaternion.identity;
            iconGameObject.transform.localScale = Vector3.one;

            GameObject text = new GameObject();
            text.name = TEXT_GAME_OBJECT_NAME;
            text.transform.parent = foreground.transform;
            text.transform.localPosition = Vector3.zero;
            text.transform.localRotation = Quaternion.identity;
            text.transform.localScale = Vector3.one;

            m_IconSpriteRenderer = iconGameObject.AddComponent<SpriteRenderer>();
            m_IconSpriteRenderer.sortingLayerName = FOREGROUND_SORTING_LAYER_NAME;
            m_IconSpriteRenderer.sortingOrder = 1;
            ChangeIconColor(m_Data.m_IconColor);

            m_BackgroundSpriteRenderer = background.AddComponent<SpriteRenderer>();
            m_BackgroundSpriteRenderer.sortingLayerName = BACKGROUND_SORTING_LAYER_NAME;
            SetButtonBackgroundColor(m_Data.m_ButtonBackgroundColor);

            m_TextMeshPro = text.AddComponent<TextMeshPro>();
            // Auto sizing with a minimum of 0 lets the label shrink until it fits its rect,
            // however long the text is.
            m_TextMeshPro.enableAutoSizing = true;
            m_TextMeshPro.fontSizeMin = 0;
            m_TextMeshPro.sortingLayerID = SortingLayer.NameToID(FOREGROUND_SORTING_LAYER_NAME);
            m_TextMeshPro.sortingOrder = 1;
            ChangeTextAligmentHorizontal(m_Data.m_HorizontalTextAlignment);
            ChangeTextAligmentVertical(m_Data.m_VerticalTextAlignment);
            ChangeTextColor(m_Data.m_TextColor);

            RectTransform rectTransform = text.GetComponent<RectTransform>();
            // Provisional size of two thirds of the dimensions. SetTextPlacement later replaces it
            // with dimensions times TextSize.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x / 1.5f);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y / 1.5f);

            GameObject bottom = new GameObject();
            bottom.name = BOTTOM_GAME_OBJECT_NAME;
            bottom.transform.parent = button.transform;

            bottom.transform.localScale = Vector3.one;
            bottom.transform.localPosition = Vector3.zero + Vector3.forward;
            bottom.transform.localRotation = Quaternion.identity;
            bottom.layer = (int)Layer.Default;
            m_Bottom = bottom.transform;

            m_ButtonPhysics = button.AddComponent<ButtonPhysics>();
            // A click pulses the connector true for one frame and plays the sound. Toggle and held
            // changes forward their boolean and play the sound on every change, including release.
            m_ButtonPhysics.RegisterClickedCallback(SetConnectedSignalsToTrueForOneFrame);
            m_ButtonPhysics.RegisterClickedCallback(PlayClickedSound);
            m_ButtonPhysics.RegisterToggledCallback((isToggled) => { m_Data.m_ClickedSignalConnector.SetBool(isToggled, true); });
            m_ButtonPhysics.RegisterToggledCallback((isToggled) => { PlayClickedSound(); });
            m_ButtonPhysics.RegisterHeldCallback((isHeld) => { m_Data.m_ClickedSignalConnector.SetBool(isHeld, true); });
            m_ButtonPhysics.RegisterHeldCallback((isHeld) => { PlayClickedSound(); });
            m_ButtonPhysics.SetChangeIndicatingColor(ChangeIndicatingColor);
            m_ButtonPhysics.SetTouchBaseTransform(buttonBase.transform);
            m_ButtonPhysics.SetBottomTransform(m_Bottom);
            // Setup runs after the touch base and bottom transforms are set, and
            // ChangeButtonDimensions calls it again after rescaling.
            m_ButtonPhysics.Setup();
            m_ButtonPhysics.SetIsActive(m_Data.m_IsActive);

            GameObject bottomRenderer = new GameObject();
            bottomRenderer.name = BOTTOM_RENDERER_GAME_OBJECT_NAME;
            bottomRenderer.transform.parent = bottom.transform;
            bottomRenderer.transform.localPosition = Vector3.zero;
            bottomRenderer.transform.localRotation = Quaternion.identity;
            bottomRenderer.layer = (int)Layer.Default;
            m_BottomRenderer = bottomRenderer.transform;
            ChangeBorderWidth(m_Data.m_BorderWidth);

            m_BottomSpriteRenderer = bottomRenderer.AddComponent<SpriteRenderer>();
            // The renderer has to exist before this call, because SetButtonBottomColor returns
            // early without it.
            ChangeIndicatingColor(
                m_Data.m_IsActive ?
                IndicatingColor.Normal :
                IndicatingColor.Deactivated);

            // Empty, inactive placeholders that SetModelTop and SetModelBottom destroy and replace
            // once a model loads.
            GameObject modelTop = new GameObject();
            modelTop.name = MODEL_TOP_GAME_OBJECT_NAME;
            modelTop.transform.parent = buttonBase.transform;
            modelTop.transform.localPosition = Vector3.zero;
            modelTop.transform.localRotation = Quaternion.identity;
            modelTop.transform.localScale = Vector3.one;
            m_ModelTop = modelTop.transform;
            m_ModelTop.gameObject.SetActive(false);

            GameObject modelBottom = new GameObject();
            modelBottom.name = MODEL_BOTTOM_GAME_OBJECT_NAME;
            modelBottom.transform.parent = bottom.transform;
            modelBottom.transform.localPosition = Vector3.zero;
            modelBottom.transform.localRotation = Quaternion.identity;
            modelBottom.transform.localScale = Vector3.one;
            modelBottom.layer = (int)Layer.Default;
            m_ModelBottom = modelBottom.transform;
            m_ModelBottom.gameObject.SetActive(false);
            
            GameObject dimensionsGizmo = GameObject.CreatePrimitive(PrimitiveType.Cube);
            dimensionsGizmo.name = DIMENSIONS_GIZMO_GAME_OBJECT_NAME;
            dimensionsGizmo.transform.parent = m_Button;
            // A unit cube centered at Z 0.5 spans local Z from 0 to 1, from the base to the
            // bottom, so it outlines the full button volume after the Button scale.
            dimensionsGizmo.transform.localPosition = Vector3.zero + 0.5f * Vector3.forward;
            dimensionsGizmo.transform.localRotation = Quaternion.identity;
            dimensionsGizmo.transform.localScale = Vector3.one;

            var mat = MaterialHelper.CreateURPLitMaterial();
            // Tinted with the clicked color at 20 percent alpha and set to transparent so the
            // button stays visible through it. Its collider is removed below so the cube adds no
            // collider of its own.
            mat.color = new Color(m_Data.m_ClickedColor.r, m_Data.m_ClickedColor.g, m_Data.m_ClickedColor.b, 0.2f);
            MaterialHelper.SetSurfaceType(mat, MaterialHelper.SurfaceType.Transparent);
            dimensionsGizmo.GetComponent<Renderer>().material = mat;

            dimensionsGizmo.layer = (int)Layer.Visualizer;
            Destroy(dimensionsGizmo.GetComponent<Collider>());
            m_DimensionsGizmo = dimensionsGizmo.transform;
            ShowDimensionsGizmo(true);
        }

        /// <summary>
        /// Fills every pixel with the color. Apply uploads the pixels, without which SetPixel
        /// changes are not used for rendering.
        /// </summary>
        private Texture2D CreateTexture(Color color, int width, int height)
        {
            Texture2D tex = new Texture2D(width, height);

            for (int y = 0; y < tex.height; ++y)
            {
                for (int x = 0; x < tex.width; ++x)
                {
                    tex.SetPixel(x, y, color);
                }
            }

            tex.Apply();
            return tex;
        }

        /// <summary>
        /// The pivot offset (1/s - 1)/2 centers the icon in its half. For Left with s = 0.9 the
        /// offset is about 0.056, so the pivot X is 1.056. The 0.45-wide sprite then ends 0.025
        /// left of center, putting its middle at -0.25, the center of the left half.
        /// </summary>
        private Vector2 GetSpritePivotForIconPlacement(IconPlacement iconPlacement)
        {
            Vector2 sprite;
            switch (iconPlacement)
            {
                case IconPlacement.Center:
                    {
                        sprite = new Vector2(0.5f, 0.5f);
                        break;
                    }
                case IconPlacement.Left:
                    {
                        sprite = new Vector2(1 + ((1 / m_Data.m_IconSize - 1) / 2), 0.5f);
                        break;
                    }
                case IconPlacement.Right:
                    {
                        sprite = new Vector2((0 - (1 / m_Data.m_IconSize - 1) / 2), 0.5f);
                        break;
                    }
                case IconPlacement.Top:
                    {
                        // A negative pivot Y puts the sprite above its origin, in the top half.
                        // Bottom mirrors it with a pivot above 1.
                        sprite = new Vector2(0.5f, 0 - (1 / m_Data.m_IconSize - 1) / 2);
                        break;
                    }
                case IconPlacement.Bottom:
                    {
                        sprite = new Vector2(0.5f, 1 + ((1 / m_Data.m_IconSize - 1) / 2));
                        break;
                    }
                default:
                    {
                        sprite = new Vector2(0.5f, 0.5f);
                        break;
                    }
            }

            return sprite;
        }

        /// <summary>
        /// The sprite's pixels-per-unit is the larger of the two axis values, so the icon fits its
        /// area on both axes. Example: a 200x100 texture, centered on a 1x1 button, gives 200 and
        /// 100; the result of 200 makes the sprite 1 by 0.5.
        /// </summary>
        private float GetSpritePixelsPerUnitForIconPlacement(IconPlacement iconPlacement, int width, int height)
        {
            float ppuX = width;
            float ppuY = height;

            if (iconPlacement == IconPlacement.Left ||
                iconPlacement == IconPlacement.Right)
            {
                ppuX = width / m_Data.m_ButtonDimensions.x * 2;
                ppuY = height / m_Data.m_ButtonDimensions.y;
            }
            else if (iconPlacement == IconPlacement.Bottom ||
                iconPlacement == IconPlacement.Top)
            {
                ppuX = width / m_Data.m_ButtonDimensions.x;
                ppuY = height / m_Data.m_ButtonDimensions.y * 2;
            }
            else if (iconPlacement == IconPlacement.Center)
            {
                ppuX = width / m_Data.m_ButtonDimensions.x;
                ppuY = height / m_Data.m_ButtonDimensions.y;
            }

            return Mathf.Max(ppuX, ppuY);
        }

        /// <summary>
        /// The rect's scale of 1/dimensions cancels the Button scale. Without an icon the label
        /// fills dimensions times TextSize at the center. With an icon it takes the half opposite
        /// the icon, offset by 0.25 local units in the parent's space.
        /// </summary>
        private void SetTextPlacement(IconPlacement iconPlacement)
        {
            if (m_TextMeshPro == null)
            {
                return;
            }

            var rect = m_TextMeshPro.gameObject.GetComponent<RectTransform>();

            if (rect == null)
            {
                return;
            }

            rect.localScale = new Vector3(
                1f / m_Data.m_ButtonDimensions.x, 1f / m_Data.m_ButtonDimensions.y, 1f);

            if (string.IsNullOrEmpty(m_Data.m_ImageAssetGuid) || Guid.Parse(m_Data.m_ImageAssetGuid) == Guid.Empty)
            {
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x * m_Data.m_TextSize);
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y * m_Data.m_TextSize);
                rect.anchoredPosition = new Vector2(0, 0);

                return;
            }

            switch (iconPlacement)
            {
                // Center only recenters the rect and keeps its previous size, because the text is
                // hidden in this case anyway.
                case IconPlacement.Center:
                    {
                        rect.anchoredPosition = new Vector2(0, 0);
                        break;
                    }
                case IconPlacement.Left:
                    {
                        rect.anchoredPosition = new Vector2(0.25f, 0);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x / 2 * m_Data.m_TextSize);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y * m_Data.m_TextSize);
                        break;
                    }
                case IconPlacement.Right:
                    {
                        rect.anchoredPosition = new Vector2(-0.25f, 0);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x / 2 * m_Data.m_TextSize);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y * m_Data.m_TextSize);
                        break;
                    }
                case IconPlacement.Top:
                    {
                        rect.anchoredPosition = new Vector2(0, -0.25f);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x * m_Data.m_TextSize);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y / 2 * m_Data.m_TextSize);
                        break;
                    }
                case IconPlacement.Bottom:
                    {
                        rect.anchoredPosition = new Vector2(0, 0.25f);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_Data.m_ButtonDimensions.x * m_Data.m_TextSize);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Data.m_ButtonDimensions.y / 2 * m_Data.m_TextSize);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Toggles the MeshRenderer that TextMeshPro draws with, so the text content is kept while
        /// hidden.
        /// </summary>
        private void SetTextVisibility(bool value)
        {
            if (m_TextMeshPro == null)
            {
                return;
            }

            var rend = m_TextMeshPro.gameObject.GetComponent<MeshRenderer>();

            if (rend == null)
            {
                return;
            }
            rend.enabled = value;
        }

        /// <summary>
        /// The connector reads true for one frame and then false, which downstream signals see as a
        /// single pulse per click.
        /// </summary>
        private void SetConnectedSignalsToTrueForOneFrame()
        {
            m_Data.m_ClickedSignalConnector.SetBool(true, true);
            SignalsManager.Instance.StartCoroutineActionAfterOneFrame(() =>
            {
                m_Data.m_ClickedSignalConnector.SetBool(false, true);
            });
        }

        /// <summary>
        /// Skips when there is no AudioSource, no stored sound GUID, or no clip. It also skips
        /// while a sound is playing, so rapid clicks do not restart it. The volume is reapplied
        /// before each play.
        /// </summary>
        private void PlayClickedSound()
        {
            if (m_AudioSource == null || m_Data.m_AudioAssetGuid == null)
            {
                return;
            }

            if (m_AudioSource.clip == null)
            {
                return;
            }

            if (m_AudioSource.isPlaying)
            {
                return;
            }

            m_AudioSource.volume = m_Data.m_ClickedSoundVolume;
            m_AudioSource.Play();
        }

        #region Assign Data

        /// <summary>
        /// Clears both the sprite and the stored GUID, then centers the label and shows it so a
        /// text-only button remains readable.
        /// </summary>
        private void SetNoIcon()
        {
            m_IconSpriteRenderer.sprite = null;
            m_Data.m_ImageAssetGuid = null;
            m_IconSpriteRenderer.enabled = false;
            SetTextPlacement(IconPlacement.Center);
            SetTextVisibility(true);

        }

        private void SetNoClickedSound()
        {
            m_Data.m_AudioAssetGuid = null;
        }

        /// <summary>
        /// The bottom model is hidden too, because a bottom is shown only while a top model exists.
        /// </summary>
        private void SetNoModelTop()
        {
            m_Data.m_ModelTopAssetGuid = null;
            Destroy(m_ModelTop?.gameObject);
            m_ModelTop = null;

            if (m_ModelBottom != null)
            {
                m_ModelBottom.gameObject.SetActive(false);
            }
        }

        private void SetNoModelBottom()
        {
            m_Data.m_ModelBottomAssetGuid = null;
            Destroy(m_ModelBottom?.gameObject);
            m_ModelBottom = null;
        }

        #endregion

        #region Specialization ButtonModeMesh

        /// <summary>
        /// The inverse-dimension scale cancels the Button scale, so the copy starts at its authored
        /// world size. ScaleFitModelXY then multiplies that scale.
        /// </summary>
        private UnityEngine.Transform InstantiateModel(GameObject go, UnityEngine.Transform parent, string name)
        {
            GameObject instance = Instantiate(go, parent);
            instance.name = name;

            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = new Vector3(1f / m_Data.m_ButtonDimensions.x, 1f / m_Data.m_ButtonDimensions.y,
                                                              1f / m_Data.m_ButtonDimensions.z);

            return instance.transform;
        }

        /// <summary>
        /// Requires exactly one active Renderer in the model's hierarchy, and it must be a
        /// MeshRenderer. A skinned mesh or a second renderer fails. On failure it logs an error and
        /// returns null.
        /// </summary>
        private Renderer GetRenderer(UnityEngine.Transform model, ref string message)
        {
            var renderers = model.gameObject.GetComponentsInChildren<Renderer>();

            if (renderers != null && renderers.Length == 1 && renderers[0] is MeshRenderer)
            {
                return renderers[0];
            }

            message = "Can't use model for button because it doesn't contain exactly one mesh";
            Debug.LogError(message);

            return null;
        }

        /// <summary>
        /// m_Collider is cleared first, so it stays null when the model has no MeshFilter or mesh.
        /// The MeshCollider is made convex and a trigger so it acts like the box it replaces.
        /// </summary>
        private void SetCollider(Renderer rend)
        {
            Collider existing = rend.gameObject.GetComponent<Collider>();

            if (existing != null)
            {
                Destroy(existing);
            }
            m_Collider = null;

            var meshF = rend.gameObject.GetComponent<MeshFilter>();

            if (meshF == null)
            {
                return;
            }

            // Reading MeshFilter.mesh gives the renderer its own mesh instance, so the collider
            // does not share the asset's mesh.
            var mesh = meshF.mesh;

            if (mesh == null)
            {
                return;
            }

            var mc = rend.gameObject.AddComponent<MeshCollider>();
            mc.sharedMesh = mesh;
            mc.convex = true;

            m_Collider = mc;
            m_Collider.isTrigger = true;
        }

        /// <summary>
        /// Bounds are in world space and already include the inverse-dimension scale and rotation.
        /// Taking the smaller factor fits the model inside the button's X and Y footprint while
        /// keeping its proportions. Example: bounds of 2 by 1 on a 1x1 button give 0.5 and 1, so
        /// 0.5 is used and the model ends up 1 by 0.5. Depth is not constrained.
        /// </summary>
        private void ScaleFitModelXY(UnityEngine.Transform model, Renderer renderer)
        {
            // Standardize the model w.r.t. button dimensions
            float scaleX = 1 / renderer.bounds.size.x;
            scaleX *= m_Data.m_ButtonDimensions.x * transform.localScale.x;

            float scaleY = 1 / renderer.bounds.size.y;
            scaleY *= m_Data.m_ButtonDimensions.y * transform.localScale.y;

            float scale;
            if (scaleX < scaleY)
            {
                scale = scaleX;
            }
            else
            {
                scale = scaleY;
            }

            model.localScale *= scale;
        }

        /// <summary>
        /// Used only at build time. SetCollider swaps in a MeshCollider when a top model loads.
        /// </summary>
        private void SetBoxCollider(GameObject go)
        {
            var boxCollider = go.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(1, 1, 3);
            boxCollider.center = new Vector3(0, 0, 0.5f);
            m_Collider = boxCollider;
            m_Collider.isTrigger = true;
        }

        private void AlignModelWithColliderToReference(MeshCollider mc, UnityEngine.Transform model, UnityEngine.Transform reference)
        {
            // Snap the model to the ref position in local space
            var displacement = reference.position - mc.bounds.center;
            // World displacement is turned into local units by dividing by the dimensions and root
            // scale. Z is zeroed because depth is set by the two steps below.
            displacement = new Vector3(
                displacement.x / m_Data.m_ButtonDimensions.x / transform.localScale.x,
                displacement.y / m_Data.m_ButtonDimensions.y / transform.localScale.y,
                0f);
            model.localPosition += displacement;

            // Shift the model backward by its height and the passthrough distance 
            // so model is behind the collider and the first contact point is close to ref position
            float heightFloat = mc.bounds.size.z * 2;
            // Example: a collider depth of 0.1 with dimensions depth 0.05 and root scale 1 gives
            // 0.2/0.05 = 4 local units, which is 0.2 world units behind the reference.
            heightFloat = heightFloat / m_Data.m_ButtonDimensions.z / transform.localScale.z;
            model.localPosition += heightFloat * Vector3.forward;

            var closest = mc.ClosestPoint(reference.position);
            // The gap from the reference to the collider's nearest point is then taken back toward
            // the reference, leaving the collider's front face close to the reference depth.
            var passThroughDistance = (reference.position - closest).magnitude;
            passThroughDistance = passThroughDistance / m_Data.m_ButtonDimensions.z / transform.localScale.z;
            model.localPosition += passThroughDistance * Vector3.back;
        }

        /// <summary>
        /// Unlike the top model, the center is snapped on all three axes, and only the renderer's
        /// bounds are used since the bottom has no collider.
        /// </summary>
        private void AlignModelToReference(UnityEngine.Transform model, UnityEngine.Transform reference, Renderer rend)
        {
            // Snap the model to the ref position in local space
            var displacement = reference.position - rend.bounds.center;
            displacement = new Vector3(
                displacement.x / m_Data.m_ButtonDimensions.x / transform.localScale.x,
                displacement.y / m_Data.m_ButtonDimensions.y / transform.localScale.y,
                displacement.z / m_Data.m_ButtonDimensions.z / transform.localScale.z);
            model.localPosition += displacement;

            // Shift the model backward by its height so it is protruding the button
            float height = rend.bounds.size.z / 2;
            // Moving forward by half the depth places the model's front face at the reference.
            // Example: a depth of 0.02 with dimensions depth 0.05 gives 0.01/0.05 = 0.2 local
            // units, which is 0.01 world units.
            height = height / m_Data.m_ButtonDimensions.z / transform.localScale.z;
            model.localPosition += height * Vector3.forward;
        }
        #endregion
    }
}
