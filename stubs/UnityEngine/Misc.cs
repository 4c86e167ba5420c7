// Stand-in for the Unity engine (RenderSettings, Resources, Physics, Random, JsonUtility and other helpers): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    // Unity builds the project's Resources folders into the player; here they are the files of the
    // Resources folder beside the program. A .mat file loads as a Material, as Unity imports it, and
    // any other file as a TextAsset.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path)
        {
            var folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path));
            var file = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            return file.EndsWith(".mat") ? new Material((Shader)null) { name = System.IO.Path.GetFileName(path) } : new TextAsset(System.IO.File.ReadAllText(file));
        }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => s_Random.Next(minInclusive, maxExclusive);
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
    }

    // Fields only, public or [SerializeField], as Unity's serializer sees them.
    public static class JsonUtility
    {
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type t) =>
                new List<System.Reflection.MemberInfo>(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo m, Newtonsoft.Json.MemberSerialization s)
            {
                var p = base.CreateProperty(m, s);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly Newtonsoft.Json.JsonSerializerSettings s_Settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        public static string ToJson(object obj, bool prettyPrint = false) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, s_Settings);
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, s_Settings);
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }
}
