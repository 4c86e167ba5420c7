/*
 * Converts a Unity Color to and from a JSON object that holds its r, g, b and a channels as
 * floats.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Serialization
{
    public class ColorConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
        {
            // Writes each channel through the serializer, so opaque red becomes
            // {"r":1.0,"g":0.0,"b":0.0,"a":1.0}.
            writer.WriteStartObject();
            writer.WritePropertyName("r");
            serializer.Serialize(writer, value.r);
            writer.WritePropertyName("g");
            serializer.Serialize(writer, value.g);
            writer.WritePropertyName("b");
            serializer.Serialize(writer, value.b);
            writer.WritePropertyName("a");
            serializer.Serialize(writer, value.a);
            writer.WriteEndObject();
        }
        public override Color ReadJson(JsonReader reader, System.Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Reads the whole object first, so the channel keys may come in any order and extra
            // keys are ignored.
            JObject obj = serializer.Deserialize<JObject>(reader);
            return new Color((float)obj["r"], (float)obj["g"], (float)obj["b"], (float)obj["a"]);
        }
    }
}
