/*
 * Writes a Vector3 as an object with x, y and z, e.g. (1, 2, 3) becomes {"x":1,"y":2,"z":3}.
 * ReadJson loads the object and casts each key, so all three keys must be present.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Serialization
{
    public class Vector3Converter : JsonConverter<Vector3>
    {
        public override void WriteJson(JsonWriter writer, Vector3 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            serializer.Serialize(writer, value.x);
            writer.WritePropertyName("y");
            serializer.Serialize(writer, value.y);
            writer.WritePropertyName("z");
            serializer.Serialize(writer, value.z);
            writer.WriteEndObject();
        }
        public override Vector3 ReadJson(JsonReader reader, System.Type objectType, Vector3 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = serializer.Deserialize<JObject>(reader);
            return new Vector3((float)obj["x"], (float)obj["y"], (float)obj["z"]);
        }
    }
}
