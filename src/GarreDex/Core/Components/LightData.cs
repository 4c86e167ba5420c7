/*
 * Wraps a Unity Light found on the object or created as a child, mirroring its colour, range,
 * intensity, shadows, type and spot angles in serializable Data. Each public Change method writes
 * the Data field and the Light property together, so saved state and scene stay in step. Awake
 * applies part of the defaults and spawns a gizmo. AfterDeserialization applies every stored
 * setting and hooks the range and intensity signal connectors to the same Change methods, so
 * incoming int, float or bool signals drive the light.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using GarreDex.Core.Gizmos;
using GarreDex.Signals;
using DataBase = GarreDex.Core.Components.DataComponentBase.DataBase;

namespace GarreDex.Core.Components
{
    public class LightData : DataComponentBase
    {
        /// <summary>
        /// Holds the saved settings; the Light is set from these values in Awake and
        /// AfterDeserialization.
        /// </summary>
        private Data m_Data = new Data();

        [JsonIgnore]
        private Light m_Light;
        [JsonIgnore]
        public Color Color => m_Data.m_Color;
        [JsonIgnore]
        public float Range => m_Data.m_Range;
        [JsonIgnore]
        public LightType Type => m_Data.m_Type;
        [JsonIgnore]
        public float InnerSpotAngle => m_Data.m_InnerSpotAngle;
        [JsonIgnore]
        public float OuterSpotAngle => m_Data.m_OuterSpotAngle;
        [JsonIgnore]
        public SignalConnector RangeSignalConnector => m_Data.m_RangeSignalConnector;
        [JsonIgnore]
        public float Intensity => m_Data.m_Intensity;
        [JsonIgnore]
        public SignalConnector IntensitySignalConnector => m_Data.m_IntensitySignalConnector;
        [JsonIgnore]
        public bool IsShadowEnabled => m_Data.m_IsShadowEnabled;
        
        private void Awake()
        {
            // Awake does not apply the type or the spot angles; only AfterDeserialization and the
            // Change methods set those.
            m_Light = AddOrGetLightObject();
            m_Light.color = m_Data.m_Color;
            m_Light.range = m_Data.m_Range;
            m_Light.intensity = m_Data.m_Intensity;
            // Data stores shadows as a bool: true maps to soft shadows, false to none.
            m_Light.shadows = m_Data.m_IsShadowEnabled ? LightShadows.Soft : LightShadows.None;
            // The gizmo is spawned only when a GizmoSpawner instance exists.
            GizmoSpawner.Instance?.SpawnGizmo(this);
        }

        public void ChangeColor(Color color)
        {
            m_Data.m_Color = color;
            m_Light.color = color;
        }

        public void ChangeRange(float range)
        {
            m_Data.m_Range = range;
            m_Light.range = range;
        }

        public void ChangeIntensity(float intensity)
        {
            m_Data.m_Intensity = intensity;
            m_Light.intensity = intensity;
        }

        public void ChangeIsShadowEnabled(bool isShadowEnabled)
        {
            m_Data.m_IsShadowEnabled = isShadowEnabled;
            m_Light.shadows = isShadowEnabled ? LightShadows.Soft : LightShadows.None;
        }

        public void ChangeLightType(LightType type)
        {
            m_Data.m_Type = type;
            m_Light.type = type;
        }

        public void ChangeInnerSpotAngle(float value)
        {
            m_Data.m_InnerSpotAngle = value;
            m_Light.innerSpotAngle = value;
        }

        public void ChangeOuterSpotAngle(float value)
        {
            m_Data.m_OuterSpotAngle = value;
            // Unity's spotAngle is the outer cone angle, so the outer value goes there and the
            // inner value goes to innerSpotAngle.
            m_Light.spotAngle = value;
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            // The argument must be this class's Data; the as-cast yields null for any other type.
            m_Data = data as Data;
        }

        public override void AfterDeserialization()
        {
            m_Light = AddOrGetLightObject();
            m_Light.color = m_Data.m_Color;
            m_Light.range = m_Data.m_Range;
            m_Light.intensity = m_Data.m_Intensity;
            m_Light.shadows = m_Data.m_IsShadowEnabled ? LightShadows.Soft : LightShadows.None;
            m_Light.type = m_Data.m_Type;
            m_Light.spotAngle = m_Data.m_OuterSpotAngle;
            m_Light.innerSpotAngle = m_Data.m_InnerSpotAngle;

            // Each connector is set up before its handlers are attached.
            m_Data.m_RangeSignalConnector.Setup();
            // Removing before adding keeps a single subscription when AfterDeserialization runs
            // more than once.
            m_Data.m_RangeSignalConnector.IncomingFloatActions -= ChangeRange;
            m_Data.m_RangeSignalConnector.IncomingFloatActions += ChangeRange;
            m_Data.m_RangeSignalConnector.IncomingIntActions -= ChangeRange;
            m_Data.m_RangeSignalConnector.IncomingIntActions += ChangeRange;

            m_Data.m_IntensitySignalConnector.Setup();
            m_Data.m_IntensitySignalConnector.IncomingFloatActions -= ChangeIntensity;
            m_Data.m_IntensitySignalConnector.IncomingFloatActions += ChangeIntensity;
            m_Data.m_IntensitySignalConnector.IncomingIntActions -= ChangeIntensity;
            m_Data.m_IntensitySignalConnector.IncomingIntActions += ChangeIntensity;
            // Intensity also takes bool signals, which the bool overload maps to 1 or 0.
            m_Data.m_IntensitySignalConnector.IncomingBoolActions -= ChangeIntensity;
            m_Data.m_IntensitySignalConnector.IncomingBoolActions += ChangeIntensity;
        }

        private void ChangeRange(float oldValue, float newValue)
        {
            // Signal handlers get the old and the new value; only the new one is applied.
            ChangeRange(newValue);
        }

        private void ChangeRange(int oldValue, int newValue)
        {
            // For example, an int signal of 3 sets the range to 3.0.
            ChangeRange((float)newValue);
        }

        private void ChangeIntensity(float oldValue, float newValue)
        {
            ChangeIntensity(newValue);
        }

        private void ChangeIntensity(int oldValue, int newValue)
        {
            ChangeIntensity((float)newValue);
        }

        private void ChangeIntensity(bool oldValue, bool newValue)
        {
            // A true signal sets intensity to 1 and false sets it to 0, replacing any earlier
            // level.
            if (newValue)
            {
                ChangeIntensity(1f);
                return;
            }
            ChangeIntensity(0f);
        }

        private Light AddOrGetLightObject()
        {
            // Searches this object and its children but skips inactive ones, so a Light on an
            // inactive child is not reused and a new child is created.
            Light light = GetComponentInChildren<Light>(false);
            if (light == null)
            {
                GameObject lightObject = new GameObject();
                lightObject.name = "LightObject";
                lightObject.transform.parent = transform;
                lightObject.transform.localPosition = Vector3.zero;
                // Rotating 90 degrees about X turns the child's forward axis to the parent's down
                // axis, so spot and directional lights shine downward.
                lightObject.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                light = lightObject.AddComponent<Light>();
            }
            return light;
        }

        public class Data : DataBase
        {
            /// <summary>
            /// Defaults give a white point light with range 10, intensity 1 and soft shadows on.
            /// </summary>
            [JsonProperty]
            public Color m_Color = Color.white;
            [JsonProperty]
            public float m_Range = 10f;
            [JsonProperty]
            public LightType m_Type = LightType.Point;
            [JsonProperty]
            public float m_InnerSpotAngle = 21.80208f;
            [JsonProperty]
            public float m_OuterSpotAngle = 30f;
            /// <summary>
            /// Range signals accept int and float; the intensity connector also accepts boolean.
            /// </summary>
            [JsonProperty]
            public SignalConnector m_RangeSignalConnector = new(SignalTypes.Int | SignalTypes.Float, SignalTypes.Unknown);
            [JsonProperty]
            public float m_Intensity = 1f;
            [JsonProperty]
            public SignalConnector m_IntensitySignalConnector = new(SignalTypes.Boolean | SignalTypes.Int | SignalTypes.Float, SignalTypes.Unknown);
            [JsonProperty]
            public bool m_IsShadowEnabled = true;

            public override System.Collections.Generic.List<string> GetAssetReferences()
            {
                // Returns null rather than an empty list; the light references no assets.
                return null;
            }
        }
    }
}
