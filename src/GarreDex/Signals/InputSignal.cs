/*
 * Boolean signal driven by the Unity Input System rather than by code: a key plus up to two
 * modifiers is stored as strings, saved to JSON, and turned into an enabled InputAction by Setup.
 * Setup runs after deserialization through OnAfterDeserialized, but objects built with a
 * constructor must call Setup themselves before the signal reacts to input. Pressing and releasing
 * the binding updates the value and raises OnValueChanged, while ChangeValue calls are ignored.
 * GetKeyBinding and SetKeyBinding convert between the three fields and a pipe-separated string.
 */
using Newtonsoft.Json;
using System;
using UnityEngine.InputSystem;

namespace GarreDex.Signals
{
    [Serializable]
    public class InputSignal : GenericSignal<bool>
    {
        /// <summary>
        /// The JSON names Key, Modifyer1 and Modifyer2 form the saved format; renaming them would
        /// stop existing JSON that uses these names from loading.
        /// </summary>
        [JsonProperty("Key")] private string m_Key = string.Empty;
        [JsonProperty("Modifyer1")] private string m_Modifier1 = string.Empty;
        [JsonProperty("Modifyer2")] private string m_Modifier2 = string.Empty;

        /// <summary>
        /// Created only by Setup and never serialized; it stays null while no key is set.
        /// </summary>
        [JsonIgnore] private InputAction m_InputAction;

        public override SignalTypes SignalType => SignalTypes.Input;
        
        public InputSignal() { }
        public InputSignal(string name, bool alwaysInvoke, string keyBinding) : base(name, alwaysInvoke)
        {
            SetKeyBinding(keyBinding);
        }

        /// <summary>
        /// Sets the three parts directly, unlike SetKeyBinding, which parses a string; the new
        /// binding takes effect only once Setup is called afterwards.
        /// </summary>
        public void SetInputParameters(string key, string modifyer1, string modifyer2)
        {
            m_Key = key;
            m_Modifier1 = modifyer1;
            m_Modifier2 = modifyer2;
        }

        /// <summary>
        /// Chooses the binding by case: no modifiers gives a plain binding to m_Key, one modifier
        /// in either slot gives a OneModifier composite, and both give TwoModifiers. An empty key
        /// leaves the action unset and nothing is subscribed.
        /// </summary>
        public void Setup()
        {
            // Check if m_Key is not null or empty
            if (!string.IsNullOrEmpty(m_Key))
            {
                if (string.IsNullOrEmpty(m_Modifier1) && string.IsNullOrEmpty(m_Modifier2))
                {
                    // create InputAction
                    m_InputAction = new InputAction(null, InputActionType.Button, m_Key, null, null, null);
                }
                else
                {
                    // No direct path is given here; the composite added below supplies the whole
                    // binding.
                    m_InputAction = new InputAction(null, InputActionType.Button, null,null, null, null);
                    if (string.IsNullOrEmpty(m_Modifier2))
                    {
                        m_InputAction.AddCompositeBinding("OneModifier", null, null)
                                     .With("Modifier", m_Modifier1, null, null)
                                     .With("Binding", m_Key);

                    }
                    else
                    {
                        if(string.IsNullOrEmpty(m_Modifier1))
                        {
                            m_InputAction.AddCompositeBinding("OneModifier", null, null)
                                     .With("Modifier", m_Modifier2, null, null)
                                     .With("Binding", m_Key);
                        }
                        else
                        {
                            m_InputAction.AddCompositeBinding("TwoModifiers", null, null)
                                     .With("Modifier1", m_Modifier1, null, null)
                                     .With("Modifier2", m_Modifier2, null, null)
                                     .With("Binding", m_Key);
                        }
                    }
                }

                // set callbacks that invoke OnValueChanged, then enable the InputAction.
                m_InputAction.performed += Execute;
                // Both events are needed: performed reports the press as true, and canceled fires
                // on release so the value returns to false.
                m_InputAction.canceled += Execute;
                m_InputAction.Enable();
            }
        }

        /// <summary>
        /// The finalizer disposes the action so its bindings are released when the signal is
        /// collected.
        /// </summary>
        ~InputSignal()
        {
            m_InputAction?.Dispose();
        }

        /// <summary>
        /// Unlike GenericSignal.ChangeValue, this raises OnValueChanged on every callback,
        /// regardless of AlwaysInvoke or whether the value changed.
        /// </summary>
        protected void Execute(InputAction.CallbackContext cc)
        {
            bool oldValue = m_Value;
            m_Value = cc.ReadValueAsButton();
            OnValueChanged?.Invoke(oldValue, m_Value);
        }
        
        public override void ChangeValue(bool value)
        {
            // we cannot change the value of an input signal manually. We can only set the binding.
        }

        /// <summary>
        /// Builds Key|Modifier1|Modifier2 and skips empty modifiers. For example, D with Shift only
        /// in slot two returns D|Shift, which SetKeyBinding then reads back into slot one.
        /// </summary>
        public string GetKeyBinding()
        {
            // "D|CapsLock|Shift"
            string fullBinding = m_Key;
            if (!string.IsNullOrEmpty(m_Modifier1))
            {
                fullBinding += "|" + m_Modifier1;
            }
            if (!string.IsNullOrEmpty(m_Modifier2))
            {
                fullBinding += "|" + m_Modifier2;
            }
            return fullBinding;
        }

        protected override void OnAfterDeserialized()
        {
            Setup();
        }

        /// <summary>
        /// Clears all three parts first so a shorter binding drops old modifiers; segments past the
        /// third are ignored. For example, "D|CapsLock" gives key D, Modifier1 CapsLock and an
        /// empty Modifier2. The live InputAction is not rebuilt here.
        /// </summary>
        public void SetKeyBinding(string binding)
        {
            m_Key = string.Empty;
            m_Modifier1 = string.Empty;
            m_Modifier2 = string.Empty;

            if (string.IsNullOrEmpty(binding))
            {
                return;
            }

            string[] keys = binding.Split('|');
            if (keys.Length > 0)
            {
                m_Key = keys[0];
            }
            if (keys.Length > 1)
            {
                m_Modifier1 = keys[1];
            }
            if (keys.Length > 2)
            {
                m_Modifier2 = keys[2];
            }
        }

        
    }
}
