/*
 * Stores a WBMaterial as its nested Material, the texture asset GUID string and the surface type,
 * and rebuilds it through the WBMaterial constructor. The Material is handed to the serializer in
 * both directions, which relies on MaterialConverter being registered.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using GarreDex.Core.AssetManagment;

namespace Scripts.Serialization
{
    public class WBMaterialConverter : JsonConverter<WBMaterial>
    {
        public override void WriteJson(JsonWriter writer, WBMaterial wbMaterial, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("Material");
            serializer.Serialize(writer, wbMaterial.Material);

            writer.WritePropertyName("TextureAssetGuid");
            serializer.Serialize(writer, wbMaterial.TextureAssetGuidAsString);

            writer.WritePropertyName("MaterialSurfaceType");
            serializer.Serialize(writer, wbMaterial.SurfaceType);

            writer.WriteEndObject();
        }

        public override WBMaterial ReadJson(JsonReader reader, System.Type objectType, WBMaterial existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = serializer.Deserialize<JObject>(reader);

            object materialObj = obj["Material"].ToObject(typeof(Material), serializer);
            string textureAssetGuid = (string)obj["TextureAssetGuid"];
            // The surface type is also saved inside the Material JSON; the copy read here is the
            // one passed to the constructor.
            MaterialHelper.SurfaceType surfaceType = (MaterialHelper.SurfaceType)((int)obj["MaterialSurfaceType"]);

            WBMaterial material;

            // An empty GUID string and an unparsable one both end up as Guid.Empty. For example,
            // "abc" fails TryParse and gives the same result as having no texture.
            if (String.IsNullOrEmpty(textureAssetGuid))
            {
                material = new WBMaterial((Material)materialObj, surfaceType, Guid.Empty);
            }
            else
            {
                Guid newGuid;

                if(Guid.TryParse(textureAssetGuid, out newGuid))
                {
                    material = new WBMaterial((Material)materialObj, surfaceType, newGuid);
                }
                else
                {
                    material = new WBMaterial((Material)materialObj, surfaceType, Guid.Empty);
                }
            }

            return material;
        }
    }
}
