using UnityEngine;
using UnityEngine.Events;

namespace CaldaLia.Utils
{
    /// <summary>
    /// Hands the trigger contacts of its object on to listeners elsewhere.
    /// </summary>
    public class TriggerForwarder : MonoBehaviour
    {
        public enum TriggerType
        {
            Enter,
            Exit
        }

        public UnityEvent<Collider, TriggerType> onTrigger = new UnityEvent<Collider, TriggerType>();

        private void OnTriggerEnter(Collider other)
        {
            onTrigger.Invoke(other, TriggerType.Enter);
        }

        private void OnTriggerExit(Collider other)
        {
            onTrigger.Invoke(other, TriggerType.Exit);
        }
    }
}
