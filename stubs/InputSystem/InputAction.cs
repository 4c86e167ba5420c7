// Stand-in for the Unity Input System (UnityEngine.InputSystem.InputAction): not its code, only the members this project calls.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Button }

    /// <summary>
    /// No input device is read, so performed and canceled are never raised.
    /// </summary>
    public class InputAction : IDisposable
    {
        public struct CallbackContext
        {
            public bool ReadValueAsButton() => false;
        }

        public struct CompositeSyntax
        {
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null) => this;
        }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null) { }

        public CompositeSyntax AddCompositeBinding(string composite, string interactions = null, string processors = null) => new CompositeSyntax();

        public void Enable() { }

        public void Dispose() { }
    }
}
