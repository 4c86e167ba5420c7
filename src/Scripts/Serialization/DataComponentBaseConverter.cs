/*
 * Custom JSON conversion for DataComponentBase objects that writes a $type name plus every field
 * marked with JsonProperty, and rebuilds components from that form. Components from the runtime
 * scripting system go through the reference provider's RuntimeScriptingManager. On write, the
 * proxy's underlying type and instance supply the name and the field values. On read, the name is
 * looked up among the available runtime types, and the instance is created and unwrapped there. An
 * unknown type name produces a DefaultComponent instead of an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;

namespace Scripts.Serialization
{
    public class DataComponentBaseConverter : JsonConverter<DataComponentBase>
    {
        /// <summary>
        /// WriteJson dereferences this on every call, so it has to be set.
        /// </summary>
        private IReferenceProvider m_ReferenceProvider;

        public DataComponentBaseConverter(IReferenceProvider referenceProvider)
        {
            m_ReferenceProvider = referenceProvider;
        }

        public override void WriteJson(JsonWriter writer, DataComponentBase value, JsonSerializer serializer)
        {
            // Check for OnSerializing attribute and call it if present
            var onSerializingMethod = value.GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttributes(typeof(System.Runtime.Serialization.OnSerializingAttribute), true).Any());
            if (onSerializingMethod != null)
            {
                onSerializingMethod.Invoke(value, new object[] { new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All) });
            }


            writer.WriteStartObject();

            writer.WritePropertyName("$type");

            System.Type typeToSerialize = value.GetType();
            string typeName = typeToSerialize.AssemblyQualifiedName;
            // Decides both where field values are read from and which type name is written.
            bool isRuntimeInstance = false;

            // Handle runtime scripting instances - serialize the .NET type and data, not the runtime instance
            if (m_ReferenceProvider.RuntimeScriptingManager.IsRuntimeProxyInstance(value))
            {
                typeToSerialize = m_ReferenceProvider.RuntimeScriptingManager.GetRuntimeProxyInstanceType(value);
                // The assembly's full name is appended to the assembly-qualified name. On read,
                // Type.GetType is tried first, and if it yields nothing the whole string is used
                // as a key into the runtime types dictionary.
                typeName = typeToSerialize.AssemblyQualifiedName + ", " + typeToSerialize.Assembly.FullName;
                isRuntimeInstance = true;
            }

            writer.WriteValue(typeName);

            // Only fields with JsonProperty are written, keyed by the C# field name (e.g.
            // m_DefaultValue) rather than the JsonProperty name; GetFields does not return private
            // fields declared in base classes.
            var fields = typeToSerialize.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var field in fields)
            {
                if (field.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0)
                {
                    writer.WritePropertyName(field.Name);
                    
                    // For runtime instances, get the actual field value from the proxy instance
                    if (isRuntimeInstance)
                    {
                        // Values come from the instance that GetRuntimeProxyInstance returns, not
                        // from value itself; it is fetched again for each field.
                        var runtimeInstance = m_ReferenceProvider.RuntimeScriptingManager.GetRuntimeProxyInstance(value);
                        serializer.Serialize(writer, field.GetValue(runtimeInstance));
                    }
                    else
                    {
                        serializer.Serialize(writer, field.GetValue(value));
                    }
                }
            }
            writer.WriteEndObject();
        }

        public override DataComponentBase ReadJson(JsonReader reader, System.Type objectType, DataComponentBase existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Loads the whole object so $type can be read wherever it sits in the JSON.
            JObject obj = JObject.Load(reader);

            // First try to get the type normally (for regular .NET types)
            System.Type actualType = System.Type.GetType((string)obj["$type"]);
            bool isRuntimeInstance = false;

            // Only component types can be created from the stored type name
            if (actualType != null && !typeof(DataComponentBase).IsAssignableFrom(actualType))
            {
                actualType = null;
            }

            // If normal type resolution fails, check if it's a runtime scripting type
            if (actualType == null)
            {
                // Dictionary keys are matched against the stored $type string exactly.
                var runtimeTypes = m_ReferenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypesDictionary(typeof(DataComponentBase));
                if (runtimeTypes.ContainsKey((string)obj["$type"]))
                {
                    actualType = runtimeTypes[(string)obj["$type"]];
                    isRuntimeInstance = true;
                }
            }

            if(actualType == null)
            {
                Debug.Log("Cannot find type '" + obj["$type"] + "'");
                // Logs and returns a DefaultComponent so loading can continue; the stored fields
                // of that entry are dropped.
                return System.Activator.CreateInstance(typeof(DefaultComponent)) as DataComponentBase;
            }

            DataComponentBase newComponent = null;

            // Handle runtime instances specially
            if (isRuntimeInstance)
            {
                // Create runtime instance
                var runtimeProxyInstance = m_ReferenceProvider.RuntimeScriptingManager.CreateRuntimeInstance(actualType, new object[0]);
                // The unwrapped object is what the caller receives, while the field values below
                // are written onto the binding's ObjectInstance.
                newComponent = (DataComponentBase)m_ReferenceProvider.RuntimeScriptingManager.UnwrapRuntimeInstance(runtimeProxyInstance, typeof(DataComponentBase));

            }
            else
            {
                newComponent = (DataComponentBase)System.Activator.CreateInstance(actualType);
            }

            // Fields are looked up on actualType and read from JSON by field name, matching how
            // WriteJson wrote them.
            var fields = actualType.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var field in fields)
            {
                // Each field is set in its own try, so a missing key (obj[field.Name] is null and
                // ToObject throws) or a bad value leaves that field at its constructor value while
                // the rest still load.
                try
                {

                    if (field.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0)
                    {
                        if (isRuntimeInstance)
                        {
                            var runtimeProxyBinding = newComponent as IDataComponentBase_ProxyBinding;

                            object value = obj[field.Name].ToObject(field.FieldType, serializer);
                            field.SetValue(runtimeProxyBinding.ObjectInstance, value);
                        }
                        else
                        {
                            object value = obj[field.Name].ToObject(field.FieldType, serializer);
                            field.SetValue(newComponent, value);
                        }
                    }
                }
                catch
                {
                }
            }
            // No OnDeserialized method is invoked here, unlike the OnSerializing lookup in
            // WriteJson.
            return newComponent;
        }
    }
}
