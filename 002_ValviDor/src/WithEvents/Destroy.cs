using System;
using UnityEngine;

namespace WithEvents
{
    /// <summary>
    /// Raises Event when its game object is destroyed, so whoever opened a popup learns that it
    /// has closed.
    /// </summary>
    public class Destroy : MonoBehaviour
    {
        public event Action Event;

        private void OnDestroy()
        {
            if (Event != null)
            {
                Event();
            }
        }
    }
}
