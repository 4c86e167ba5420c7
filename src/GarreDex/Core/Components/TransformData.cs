/*
 * Keeps a GameObject's world position, world Euler rotation and local scale in a JSON-serialized
 * Data object, reapplies them on load, and lets Vector3 signals drive the same transform. Awake
 * records the owning GameObject in Data, and Start snapshots the live transform. Just before
 * Json.NET writes the Data, its OnSerializing hook copies the transform again, so saved values
 * follow the scene rather than the last Change call. After SetData swaps in a loaded Data,
 * AfterDeserialization pushes its values onto the transform, subscribes the three connectors to
 * the Change handlers, and restores the GameObject reference that the JSON does not carry.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Unity.Mathematics;
using UnityEngine;
using GarreDex.Signals;
using static GarreDex.Core.Components.DataComponentBase;

namespace GarreDex.Core.Components
{
    public class TransformData : DataComponentBase
    {
        /// <summary>
        /// SetData replaces this whole instance, and every property and handler reads through this
        /// field, so they all follow whichever Data was set last.
        /// </summary>
        private Data m_Data = new Data();
        public Vector3 WorldPosition { get => this.transform.position; }

        public Vector3 Rotation { get => this.transform.rotation.eulerAngles; }

        public Vector3 Scale { get => this.transform.localScale; }

        public Vector3 CenterOffset { get => m_Data.m_CenterOffset; }

        /// <summary>
        /// CenterOffset is treated as a local point, so Center moves with the object's rotation and
        /// scale: at the origin, with identity rotation, scale 2 and offset (0,1,0), Center is
        /// (0,2,0).
        /// </summary>
        public Vector3 Center { get => this.transform.TransformPoint(CenterOffset); }

        /// <summary>
        /// This is the last stored position, which can lag WorldPosition until Start,
        /// ChangePosition or a serialization refreshes it.
        /// </summary>
        public Vector3 SerializedPosition { get => m_Data.m_Position; }


        public SignalConnector PositionSignalConnector { get => m_Data.m_PositionSignalConnector; }
        public SignalConnector RotationSignalConnector { get => m_Data.m_RotationSignalConnector; }
        public SignalConnector ScaleSignalConnector { get => m_Data.m_ScaleSignalConnector; }

        private void Awake()
        {
            // The serializing hook reads the transform through this reference, so it must be set
            // before this Data is written.
            m_Data.m_GameObject = this.gameObject;
        }

        private void Start()
        {
            // Start runs after Awake, so a freshly placed object begins with Data that matches its
            // scene transform instead of the zero defaults.
            m_Data.m_Position = this.transform.position;
            m_Data.m_Rotation = this.transform.rotation.eulerAngles;
            m_Data.m_Scale = this.transform.localScale;
        }

        public class Data : DataBase
        {
            [JsonProperty("m_Position")]
            public float3 m_Position = float3.zero;
            [JsonProperty("m_Rotation")]
            public float3 m_Rotation = float3.zero;
            [JsonProperty("m_Scale")]
            public float3 m_Scale = float3.zero;
            [JsonProperty("m_CenterOffset")] 
            public float3 m_CenterOffset = float3.zero;

            /// <summary>
            /// This field is not written to JSON, so a deserialized Data arrives with it null until
            /// AfterDeserialization sets it.
            /// </summary>
            [JsonIgnore]
            public GameObject m_GameObject;

            [JsonProperty("m_PositionSignalConnector")]
            public SignalConnector m_PositionSignalConnector = new SignalConnector(SignalTypes.Vector3, SignalTypes.Vector3);
            [JsonProperty("m_RotationSignalConnector")]
            public SignalConnector m_RotationSignalConnector = new SignalConnector(SignalTypes.Vector3, SignalTypes.Vector3);
            [JsonProperty("m_ScaleSignalConnector")]
            public SignalConnector m_ScaleSignalConnector = new SignalConnector(SignalTypes.Vector3, SignalTypes.Vector3);

            public override System.Collections.Generic.List<string> GetAssetReferences()
            {
                return null;
            }

            /// <summary>
            /// Json.NET calls this before writing the object, so the saved values come from the
            /// live transform at that moment and replace whatever Start or the Change methods
            /// stored.
            /// </summary>
            [OnSerializing]
            internal void OnSerializingMethod(StreamingContext context)
            {
                m_Position = new float3(
                    m_GameObject.transform.position.x,
                    m_GameObject.transform.position.y,
                    m_GameObject.transform.position.z);

                m_Rotation = new float3(
                    m_GameObject.transform.rotation.eulerAngles.x,
                    m_GameObject.transform.rotation.eulerAngles.y,
                    m_GameObject.transform.rotation.eulerAngles.z);

                // Scale is saved as localScale and restored as localScale.
                m_Scale = new float3(
                    m_GameObject.transform.localScale.x,
                    m_GameObject.transform.localScale.y,
                    m_GameObject.transform.localScale.z);
            }
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        /// <summary>
        /// If the argument is not a TransformData.Data, the as-cast yields null, and the next
        /// access through m_Data throws.
        /// </summary>
        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        /// <summary>
        /// SetData must run first. Position and rotation are applied in world space and scale in
        /// local space, mirroring how the serializing hook captured them.
        /// </summary>
        public override void AfterDeserialization()
        {
            transform.position = new Vector3(
                m_Data.m_Position.x,
                m_Data.m_Position.y,
                m_Data.m_Position.z);

            transform.rotation = Quaternion.Euler(
                m_Data.m_Rotation.x,
                m_Data.m_Rotation.y,
                m_Data.m_Rotation.z);

            transform.localScale = new Vector3(
                m_Data.m_Scale.x,
                m_Data.m_Scale.y,
                m_Data.m_Scale.z);

            // Removing the handler before adding it keeps one subscription per handler, so
            // repeated loads do not make one incoming signal apply the change twice.
            m_Data.m_PositionSignalConnector.IncomingVector3Actions -= ChangePositionFromSignal;
            m_Data.m_PositionSignalConnector.IncomingVector3Actions += ChangePositionFromSignal;
            m_Data.m_PositionSignalConnector.Setup();

            m_Data.m_RotationSignalConnector.IncomingVector3Actions -= ChangeRotationFromSignal;
            m_Data.m_RotationSignalConnector.IncomingVector3Actions += ChangeRotationFromSignal;
            m_Data.m_RotationSignalConnector.Setup();

            m_Data.m_ScaleSignalConnector.IncomingVector3Actions -= ChangeScaleFromSignal;
            m_Data.m_ScaleSignalConnector.IncomingVector3Actions += ChangeScaleFromSignal;
            m_Data.m_ScaleSignalConnector.Setup();

            // This is needed because the deserialized Data has no GameObject; without it the next
            // serialization would have no transform to read.
            m_Data.m_GameObject = this.gameObject;
        }

        /// <summary>
        /// Sets the world position and updates m_Position in step, so SerializedPosition reflects
        /// the change at once.
        /// </summary>
        public void ChangePosition(Vector3 position)
        {
            m_Data.m_Position = new float3(position.x, position.y, position.z);
            this.transform.position = position;
        }

        /// <summary>
        /// Only the new value is used; oldValue is ignored.
        /// </summary>
        public void ChangePositionFromSignal(Vector3 oldValue, Vector3 newValue)
        {
            ChangePosition(newValue);
        }

        /// <summary>
        /// Only the stored offset changes and the transform stays put, so Center shifts by the new
        /// offset.
        /// </summary>
        public void ChangeCenterOffset(Vector3 offset)
        {

            m_Data.m_CenterOffset = new float3(offset.x, offset.y, offset.z);
        }

        /// <summary>
        /// Moves the object so that Center lands on the given world point. Example with no parent,
        /// identity rotation, scale 2, offset (0,1,0) and target (5,5,5): TransformVector gives
        /// (0,2,0), localPosition becomes (5,3,5), and TransformPoint of the offset returns
        /// (5,5,5). m_Data.m_Position is not updated here.
        /// </summary>
        public void ChangeCenterPosition(Vector3 position)
        {
            Vector3 pos;
            if (this.transform.parent != null)
            {
                 // The offset is subtracted in parent space, after applying the object's own
                 // rotation and scale.
                 pos = transform.parent.InverseTransformPoint(position);
            }
            else
            {
                pos = position;
            }
            // Without a parent, world space and parent space coincide, so the world-space
            // displacement is subtracted directly.
            pos -= this.transform.parent != null
                ? transform.parent.InverseTransformVector(transform.TransformVector(CenterOffset))
                : transform.TransformVector(CenterOffset);
            this.transform.localPosition = pos;
        }

        /// <summary>
        /// The angles are in degrees and set the world rotation; Rotation may later report
        /// different but equivalent Euler angles.
        /// </summary>
        public void ChangeRotation(Vector3 rotation)
        {
            m_Data.m_Rotation = new float3(rotation.x, rotation.y, rotation.z);
            this.transform.rotation = Quaternion.Euler(rotation);
        }

        public void ChangeRotationFromSignal(Vector3 oldValue, Vector3 newValue)
        {
            ChangeRotation(newValue);
        }

        /// <summary>
        /// Sets localScale, so any parent scale still multiplies the result.
        /// </summary>
        public void ChangeScale(Vector3 scale)
        {

            m_Data.m_Scale = new float3(scale.x, scale.y, scale.z);
            this.transform.localScale = scale;
        }

        public void ChangeScaleFromSignal(Vector3 oldValue, Vector3 newValue)
        {
            ChangeScale(newValue);
        }

        public void UpdatePositionSignalConnector()
        {
            // Sends the live world position out through the connector; a null connector is
            // skipped.
            m_Data.m_PositionSignalConnector?.SetVector3(this.transform.position);
        }

        public void UpdateRotationSignalConnector()
        {
            // Sends the world rotation as Euler angles, the same form ChangeRotation accepts.
            m_Data.m_RotationSignalConnector?.SetVector3(this.transform.rotation.eulerAngles);
        }

        public void UpdateScaleSignalConnector()
        {
            // Sends localScale, the same space that ChangeScale writes.
            m_Data.m_ScaleSignalConnector?.SetVector3(this.transform.localScale);
        }
    }
}
