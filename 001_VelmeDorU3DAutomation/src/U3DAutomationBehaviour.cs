/*
 * Logs a fixed message once, when Unity calls Start on this component.
 */
using UnityEngine;

namespace VelmeDor.U3DAutomation
{
    public sealed class U3DAutomationBehaviour : MonoBehaviour
    {
        private void Start()
        {
            Debug.Log("U3DAutomation is not included in this build.");
        }
    }
}
