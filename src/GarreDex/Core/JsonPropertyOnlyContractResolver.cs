/*
 * Json.NET contract resolver that keeps only members marked with JsonPropertyAttribute. Unmarked
 * public members are neither written nor read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace GarreDex.Core
{
    public class JsonPropertyOnlyContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // The attribute lookup does not search inherited attribute declarations.
            return base.CreateProperties(type, memberSerialization)
                .Where(p => p.AttributeProvider.GetAttributes(typeof(JsonPropertyAttribute), false).Any())
                .ToList();
        }
    }
}
