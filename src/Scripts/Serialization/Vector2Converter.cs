/*
 * Writes a Vector2 as an object with x and y and reads it back by those keys. Both keys must be
 * present, since casting a missing token to float throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Serialization
{
    public class Vector2Converter : JsonConverter<Vector2>
    {
        public override void WriteJson(JsonWriter writer, Vector2 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            serializer.Serialize(writer, value.x);
            writer.WritePropertyName("y");
            serializer.Serialize(writer, value.y);
            writer.WriteEndObject();
        }
        public override Vector2 ReadJson(JsonReader reader, System.Type objectType, Vector2 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = serializer.Deserialize<JObject>(reader);
            return new Vector2((float)obj["x"], (float)obj["y"]);
        }
    }
}
