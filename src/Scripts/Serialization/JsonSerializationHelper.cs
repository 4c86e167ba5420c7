/*
 * Factory methods for JsonSerializerSettings that all share one base: type names are added where
 * the runtime type differs from the declared one, JsonPropertyOnlyContractResolver is used, and
 * output is indented. The variants differ only in which converters are attached. The options are
 * the full set including DataComponentBaseConverter, the same set without it, no converters at
 * all, or a list supplied by the caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;

namespace Scripts.Serialization
{
    public static class JsonSerializationHelper
    {
        /// <summary>
        /// Only this variant registers DataComponentBaseConverter, so only it reads and writes
        /// components in the $type-plus-fields form; the provider is passed straight to that
        /// converter.
        /// </summary>
        public static JsonSerializerSettings CreateJsonSerializerSettingsWithDataComponents(IReferenceProvider referenceProvider)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented
            };

            // Add any custom JsonConverters here
            settings.Converters.Add(new Float3Converter());
            settings.Converters.Add(new Vector4Converter());
            settings.Converters.Add(new Vector3Converter());
            settings.Converters.Add(new Vector2Converter());
            settings.Converters.Add(new DataComponentBaseConverter(referenceProvider));
            // WBMaterialConverter serializes its Material through the serializer, so
            // MaterialConverter must be registered next to it.
            settings.Converters.Add(new WBMaterialConverter());
            settings.Converters.Add(new MaterialConverter());
            settings.Converters.Add(new ColorConverter());
            

            return settings;
        }

        /// <summary>
        /// Same as the variant above but without DataComponentBaseConverter, so no reference
        /// provider is needed.
        /// </summary>
        public static JsonSerializerSettings CreateJsonSerializerSettings()
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented
            };

            // Add any custom JsonConverters here
            settings.Converters.Add(new Float3Converter());
            settings.Converters.Add(new Vector4Converter());
            settings.Converters.Add(new Vector3Converter());
            settings.Converters.Add(new Vector2Converter());
            settings.Converters.Add(new WBMaterialConverter());
            settings.Converters.Add(new MaterialConverter());
            settings.Converters.Add(new ColorConverter());


            return settings;
        }

        /// <summary>
        /// Only the shared base options; Unity types such as Vector3 or Material then go through
        /// Json.NET's default handling.
        /// </summary>
        public static JsonSerializerSettings CreateSettingsWithoutConverters()
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented
            };

            return settings;
        }

        /// <summary>
        /// The supplied list itself becomes settings.Converters, so later changes to that list
        /// affect these settings.
        /// </summary>
        public static JsonSerializerSettings CreateJsonSerializerSettings(System.Collections.Generic.List<JsonConverter> converters)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented,
                Converters = converters
            };

            return settings;
        }
    }
}
