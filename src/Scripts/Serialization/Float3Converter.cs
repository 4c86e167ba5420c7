/*
 * Converts Unity.Mathematics float3 values to and from a JSON object with x, y and z properties,
 * writing each component through the serializer and reading them back by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Mathematics;

namespace Scripts.Serialization
{
    public class Float3Converter : JsonConverter<float3>
    {
        public override void WriteJson(JsonWriter writer, float3 value, JsonSerializer serializer)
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
        public override float3 ReadJson(JsonReader reader, System.Type objectType, float3 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The whole object is read before any property is looked up, so the order of x, y and
            // z in the JSON does not matter.
            JObject obj = serializer.Deserialize<JObject>(reader);
            return new float3((float)obj["x"], (float)obj["y"], (float)obj["z"]);
        }
    }
}
