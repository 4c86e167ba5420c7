/*
 * Converts UnityEngine Vector4 values to and from a JSON object with x, y, z and w properties,
 * writing each component through the serializer and reading them back by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Serialization
{
    public class Vector4Converter : JsonConverter<Vector4>
    {
        public override void WriteJson(JsonWriter writer, Vector4 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            serializer.Serialize(writer, value.x);
            writer.WritePropertyName("y");
            serializer.Serialize(writer, value.y);
            writer.WritePropertyName("z");
            serializer.Serialize(writer, value.z);
            writer.WritePropertyName("w");
            serializer.Serialize(writer, value.w);
            writer.WriteEndObject();
        }
        public override Vector4 ReadJson(JsonReader reader, System.Type objectType, Vector4 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = serializer.Deserialize<JObject>(reader);
            // If x, y, z or w is missing, obj gives a null token, and the explicit float cast of
            // null throws, so a partial object fails instead of defaulting to zero.
            return new Vector4((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
        }
    }
}
