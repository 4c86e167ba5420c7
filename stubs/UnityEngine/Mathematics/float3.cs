// Stand-in for Unity.Mathematics (float3): not Unity's code, only the members this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly float3 zero = default;
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);
        public override string ToString() => FormattableString.Invariant($"float3({x}f, {y}f, {z}f)");
    }
}
