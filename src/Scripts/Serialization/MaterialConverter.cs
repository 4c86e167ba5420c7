/*
 * Saves a Unity Material as its color, its _Metallic and _Smoothness floats, its shader name and
 * its surface type, and rebuilds a new Material from those five values. Other properties and
 * textures of the material are not stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GarreDex.Core.AssetManagment;

namespace Scripts.Serialization
{
    public class MaterialConverter : JsonConverter<Material>
    {
        public override void WriteJson(JsonWriter writer, Material material, JsonSerializer serializer)
        {
            // Write the material properties as JSON object
            writer.WriteStartObject();
            writer.WritePropertyName("Color");
            // Color goes through the serializer, so a registered ColorConverter handles it.
            serializer.Serialize(writer, material.color);
            writer.WritePropertyName("Metallicity");
            serializer.Serialize(writer, material.GetFloat("_Metallic"));
            writer.WritePropertyName("Smoothness");
            serializer.Serialize(writer, material.GetFloat("_Smoothness"));
            writer.WritePropertyName("ShaderName");
            serializer.Serialize(writer, material.shader.name);
            writer.WritePropertyName("SurfaceType");
            serializer.Serialize(writer, MaterialHelper.GetSurfaceType(material));
            writer.WriteEndObject();
        }

        public override Material ReadJson(JsonReader reader, System.Type objectType, Material existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Every key is required: a missing one makes its cast or ToObject call throw.
            JObject obj = serializer.Deserialize<JObject>(reader);
            // Get material values from the JSON object
            string shaderName = (string)obj["ShaderName"];
            object colorObj = obj["Color"].ToObject(typeof(Color), serializer);
            float metallic = (float)obj["Metallicity"];
            float smoothness = (float)obj["Smoothness"];
            // Read as an integer, which matches Json.NET's default numeric output for enums.
            MaterialHelper.SurfaceType surfaceType = (MaterialHelper.SurfaceType)((int)obj["SurfaceType"]);

            // Create a new instance of Material with the parsed values
            Material material = new Material(Shader.Find(shaderName))
            {
                color = (Color)colorObj
            };
            material.SetFloat("_Metallic", metallic);
            material.SetFloat("_Smoothness", smoothness);
            MaterialHelper.SetSurfaceType(material, surfaceType);

            return material;
        }
    }
}
