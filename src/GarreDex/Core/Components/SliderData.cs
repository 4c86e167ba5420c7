using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.XR.Content.Interaction;

namespace GarreDex.Core.Components
{
    public class SliderData : ValueInteractableData
    {
        /// <summary>
        /// The component data of the slider.
        /// </summary>
        public new class Data : DataValueInteractable
        {
            [JsonProperty("m_MinPosition")] public float m_MinPosition = -1f;
            [JsonProperty("m_MaxPosition")] public float m_MaxPosition = 1f;
        }
        
        //The name of the GameObject slider
        private const string SLIDER_GAME_OBJECT_NAME = "Slider";
        
        //The Unity XR Slider Component class
        private XRSlider m_XRSlider;
        /// <summary>
        /// An instance is created up front, so m_Data holds data even before SetData is called.
        /// </summary>
        private Data m_Data = new();

        protected override DataValueInteractable SubData => m_Data;

        /// <summary>
        /// The min position for the slider.
        /// </summary>
        public float MinPosition => m_Data.m_MinPosition;
        /// <summary>
        /// The max position for the slider.
        /// </summary>
        public float MaxPosition => m_Data.m_MaxPosition;
        
        /// <summary>
        /// Enable event
        /// </summary>
        void OnEnable()
        {
            if (m_XRSlider != null)
            {
                m_XRSlider.onValueChange.AddListener(OnValueChanged);
            }
        }

        /// <summary>
        /// Disable event
        /// </summary>
        void OnDisable()
        {
            if (m_XRSlider != null)
            {
                m_XRSlider.onValueChange.RemoveListener(OnValueChanged);
            }
        }
        
        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            // A data object of another type results in null here.
            m_Data = data as Data;
        }

        /// <summary>
        /// Initialise the data of this component
        /// </summary>
        protected override async void Init()
        {
            base.Init();
            gameObject.name = SLIDER_GAME_OBJECT_NAME;

            m_XRSlider = this.AddOrGetComponent<XRSlider>();
            m_XRSlider.onValueChange.AddListener(OnValueChanged);
            m_XRSlider.SetPositionRange(m_Data.m_MinPosition, m_Data.m_MaxPosition);
            m_XRSlider.value = SubData.m_Value;
            m_XRSlider.interactionLayers = 268435457;
            
            await SetModel();
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(RestartSliderCoroutine());
            }
        }

        /// <summary>
        /// Change the value of the slider
        /// </summary>
        /// <param name="value">The new value</param>
        public override void ChangeValue(float value)
        {
            base.ChangeValue(value);
            // The slider value is kept in 0..1, which is the fraction of the travel between the
            // min and max positions.
            float clampedValue = Mathf.Clamp01(value);
            m_XRSlider.value = clampedValue;
        }
        
        public void ChangeMinPosition(float minPosition)
        {
            m_Data.m_MinPosition = minPosition;
            m_XRSlider.SetPositionRange(m_Data.m_MinPosition, m_Data.m_MaxPosition);
            // The current value is reapplied, so the handle is placed again within the new range.
            ChangeValue(SubData.m_Value);
        }
        
        public void ChangeMaxPosition(float maxPosition)
        {
            m_Data.m_MaxPosition = maxPosition;
            m_XRSlider.SetPositionRange(m_Data.m_MinPosition, m_Data.m_MaxPosition);
            ChangeValue(SubData.m_Value);
        }
        
        /// <summary>
        /// Changes the position of the slider to match the object with the given id
        /// </summary>
        /// <param name="id">The id of the object to move to</param>
        public override void ChangeObjectGuid(Guid id, out string errorMessage)
        {
            base.ChangeObjectGuid(id, out errorMessage);
            m_XRSlider.SetHandle(m_Handle);
        }
        
        /// <summary>
        /// Set the model of this slider
        /// </summary>
        /// <param name="modelAssetGuid">The model url guid</param>
        public override async Task SetModelAsset(Guid modelAssetGuid)
        {
            await base.SetModelAsset(modelAssetGuid);
            m_XRSlider.SetHandle(m_Handle);
            m_XRSlider.value = SubData.m_Value;
            var xRInteractables = m_Visuals.GetComponentsInChildren<Collider>();
            m_XRSlider.SetColliders(xRInteractables);
            // Coroutines cannot start on an inactive object, so the restart is skipped when the
            // slider is hidden.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(RestartSliderCoroutine());
            }
        }

        /// <summary>
        /// Set the model of this slider to the default model
        /// </summary>
        public override void SetDefaultModel()
        {
            base.SetDefaultModel();
            m_MeshFilter.sharedMesh = GenerateCubeMesh(0.25f, 0.5f, 0.2f);
            // The default cube gets its own box collider on the handle. This collider is then the
            // slider's only grab volume.
            BoxCollider boxCollider = m_Handle.gameObject.AddComponent<BoxCollider>();
            var xRInteractables = new Collider[] { boxCollider };
            m_XRSlider.SetColliders(xRInteractables);
            m_XRSlider.SetHandle(m_Handle);
            m_XRSlider.value = SubData.m_Value;
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(RestartSliderCoroutine());
            }
        }

        protected override string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos = false)
        {
            string error = base.TrySetLocationObjectAsHandle(objectGuid, setPosToObjectPos);
            m_XRSlider.SetHandle(m_Handle);
            m_XRSlider.value = SubData.m_Value;
            return error;
        }

        protected override void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation)
        {
            var length = m_Data.m_MaxPosition - m_Data.m_MinPosition;
            // This places the slider so its handle lands on the object. Example: min -1, max 1,
            // value 0.5 gives an offset of -1 + 2 * 0.5 = 0, so the slider origin is at the
            // object.
            this.transform.position = objectInLocation.transform.position - m_Data.m_MinPosition * Vector3.right - length * SubData.m_Value * Vector3.right;
        }

        /// <summary>
        /// The slider is disabled for two frames and then enabled, starting a frame after the model
        /// or handle change, so it re-runs its setup with the new handle and colliders.
        /// </summary>
        private IEnumerator RestartSliderCoroutine()
        {
            yield return null;
            m_XRSlider.enabled = false;
            yield return null;
            yield return null;
            m_XRSlider.enabled = true;
        }
    }
}
