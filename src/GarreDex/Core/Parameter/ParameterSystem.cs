/*
 * Keeps a keyed store of typed parameters, each holding its value as text plus a parser back to
 * its type, with change events callers can subscribe to. The Write methods create an entry on
 * first use. After that they update it only when the stored entry has the same type, and each
 * update raises the change events. The Read methods parse the stored text and fall back to a
 * default. GetEventHandle returns a typed handle for subscribing, first creating a default-valued
 * entry if the key is new. The two listing methods expose all entries as string pairs, one also
 * giving each entry's type, for callers that persist them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarreDex.Core.Parameter
{
    public class ParameterSystem : IParameterSystem
    {
        /// <summary>
        /// Every entry is an InvocableParameter of string, bool, int or float, and the first Write
        /// for a key fixes its type.
        /// </summary>
        private Dictionary<string, Parameter> m_Parameters = new Dictionary<string, Parameter>();

        public IParameter<T> GetEventHandle<T>(string key)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                // An existing key of another type yields null, not a new entry: asking for int on
                // a string key returns null.
                return parameter as IParameter<T>;
            }

            // Only the four supported types get a default entry (empty, false, 0, 0.0); any other
            // type returns null and adds nothing.
            if (typeof(T) == typeof(string))
            {
                WriteString(key, "");
            }
            else if (typeof(T) == typeof(bool))
            {
                WriteBool(key, false);
            }
            else if (typeof(T) == typeof(int))
            {
                WriteInt(key, 0);
            }
            else if (typeof(T) == typeof(float))
            {
                WriteFloat(key, 0.0f);
            }
            else
            {
                return null;
            }

            if (m_Parameters.TryGetValue(key, out Parameter newParameter))
            {
                return newParameter as IParameter<T>;
            }

            return null;
        }

        public List<KeyValuePair<string, string>> ParameterList()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            foreach (KeyValuePair<string, Parameter> parameter in m_Parameters)
            {
                parameters.Add(new KeyValuePair<string, string>(parameter.Key, parameter.Value.Value));
            }

            return parameters;
        }

        public List<Tuple<KeyValuePair<string, string>, Type>> ParameterListWithTypes()
        {
            List<Tuple<KeyValuePair<string, string>, Type>> tuples = new List<Tuple<KeyValuePair<string, string>, Type>>();

            foreach (KeyValuePair<string, Parameter> parameter in m_Parameters)
            {
                var keyValuePair = new KeyValuePair<string, string>(parameter.Key, parameter.Value.Value);
                // The type comes from the entry's generic argument, so a caller can restore the
                // value with the matching Write method.
                var type = GetParameterType(parameter.Value);
                var tuple = new Tuple<KeyValuePair<string, string>, Type>(keyValuePair, type);

                tuples.Add(tuple);
            }

            return tuples;
        }

        public void Clear()
        {
            m_Parameters.Clear();
        }

        public void WriteString(string key, string value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                InvocableParameter<string> invocableParameter = parameter as InvocableParameter<string>;
                // A key that already holds another type ignores the write silently: WriteInt on a
                // string key leaves the string unchanged.
                invocableParameter?.ChangeValue(value);
            }
            else
            {
                // String entries get no parser, so ChangeValue reports the new value as the old
                // value as well.
                m_Parameters[key] = new InvocableParameter<string>(value, null);
            }
        }

        public void WriteBool(string key, bool value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                InvocableParameter<bool> invocableParameter = parameter as InvocableParameter<bool>;
                invocableParameter?.ChangeValue(value);
            }
            else
            {
                // The value is stored as its ToString text, "True" or "False", which bool.Parse
                // reads back.
                m_Parameters[key] = new InvocableParameter<bool>(value.ToString(), bool.Parse);
            }
        }

        public void WriteInt(string key, int value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                InvocableParameter<int> invocableParameter = parameter as InvocableParameter<int>;
                invocableParameter?.ChangeValue(value);
            }
            else
            {
                m_Parameters[key] = new InvocableParameter<int>(value.ToString(), int.Parse);
            }
        }

        public void WriteFloat(string key, float value)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                InvocableParameter<float> invocableParameter = parameter as InvocableParameter<float>;
                invocableParameter?.ChangeValue(value);
            }
            else
            {
                // float.ToString and float.Parse both use the current culture, so the stored text
                // round-trips within one culture.
                m_Parameters[key] = new InvocableParameter<float>(value.ToString(), float.Parse);
            }
        }

        /// <summary>
        /// Tries the types in a fixed order: "true" becomes bool, "42" becomes int, "4.5" becomes
        /// float, and anything else becomes string. The int check must come before float, since
        /// "42" would also parse as float. If the key already exists with a different type, the
        /// write is ignored.
        /// </summary>
        public void TryParseAndWrite(string key, string value)
        {
            if (bool.TryParse(value, out bool vBool))
            {
                WriteBool(key, vBool);
                return;
            }

            if (int.TryParse(value, out int vInt))
            {
                WriteInt(key, vInt);
                return;
            }

            if (float.TryParse(value, out float vFloat))
            {
                WriteFloat(key, vFloat);
                return;
            }

            WriteString(key, value);
        }

        public string ReadString(string key, string defaultValue = "")
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                // Returns the stored text for an entry of any type, so ReadString on an int entry
                // gives something like "42". A string entry set to null returns null, not the
                // default.
                return parameter.Value;
            }

            return defaultValue;
        }

        public bool ReadBool(string key, bool defaultValue = false)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                // Text that does not parse, such as an int entry read as bool, gives the default.
                return bool.TryParse(parameter.Value, out bool value) ? value : defaultValue;
            }

            return defaultValue;
        }

        public int ReadInt(string key, int defaultValue = 0)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                return int.TryParse(parameter.Value, out int value) ? value : defaultValue;
            }

            return defaultValue;
        }

        public float ReadFloat(string key, float defaultValue = 0.0f)
        {
            if (m_Parameters.TryGetValue(key, out Parameter parameter))
            {
                return float.TryParse(parameter.Value, out float value) ? value : defaultValue;
            }

            return defaultValue;
        }

        private Type GetParameterType(Parameter parameter)
        {
            if (parameter is InvocableParameter<string>)
            {
                return typeof(string);
            }

            if (parameter is InvocableParameter<bool>)
            {
                return typeof(bool);
            }

            if (parameter is InvocableParameter<int>)
            {
                return typeof(int);
            }

            if (parameter is InvocableParameter<float>)
            {
                return typeof(float);
            }

            return null;
        }

        /// <summary>
        /// An untyped base that holds only the value text, so one dictionary can hold entries of
        /// every type.
        /// </summary>
        private class Parameter
        {
            public string Value;
        }

        private class InvocableParameter<T> : Parameter, IParameter<T>
        {
            public event Action<T> OnValueChanged;
            public event Action<T, T> OnValueChangedOldAndNew;
            /// <summary>
            /// Parses the stored text back to T to recover the old value. It is null for strings,
            /// whose text is already the value.
            /// </summary>
            private Func<string, T> m_ParseFunc;

            public InvocableParameter(string value, Func<string, T> parseFunc)
            {
                Value = value;
                m_ParseFunc = parseFunc;
            }

            public void ChangeValue(T value)
            {
                try
                {
                    // The old value is parsed before Value is overwritten. If parsing throws, the
                    // catch logs the error and neither Value nor the events change.
                    var oldValue = m_ParseFunc == null ? value : m_ParseFunc.Invoke(Value);

                    // We have a Problem: If a string value has been set to null, it is converted to an empty string here
                    if (typeof(T) == typeof(string) && value == null)
                    {
                        // if the built-in type of T is a string, we want the direct result
                        Value = value as string;
                    }
                    else
                    {
                        // otherwise we want the ToString
                        Value = value.ToString();
                    }

                    // Both events fire after Value is updated, so handlers reading the store see
                    // the new value. If the first handler throws, the exception is logged and the
                    // second event is skipped.
                    OnValueChanged?.Invoke(value);
                    OnValueChangedOldAndNew?.Invoke(oldValue, value);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
