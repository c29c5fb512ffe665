/*
 * On Start, asks UpdateCritieria to show an optional-update popup. This controller stays alive
 * only while that popup does. If a popup object with a WithEvents.Destroy component comes back,
 * the controller subscribes to its Event and destroys itself when Event fires. In every other case
 * it destroys itself at once, also destroying a popup that lacks the component. The outcome is
 * logged.
 */
using UnityEngine;

namespace Update
{
    public class PopupController : MonoBehaviour
    {
        void Start()
        {
            bool hasValid = false;
            UnityEngine.GameObject gobj = null;

            hasValid = UpdateCritieria.FilterAndShow(UpdateCritieria.UpdateWay.Alternative, out gobj);
            
            string debugstr;

            if (hasValid)
            {
                if (gobj != null)
                {
                    WithEvents.Destroy destroy = gobj.GetComponent<WithEvents.Destroy>();
                    if (destroy != null)
                    {
                        debugstr = "Update notice VALID.";
                        // The subscription keeps this object alive until the popup's Event fires.
                        destroy.Event += DestoryMyself;
                    }
                    else
                    {
                        debugstr = "Update notice invalid (No WithEvents.Destroy)";
                        Destroy(gobj);
                        Destroy(this.gameObject);
                    }

                }
                else
                {
                    debugstr = "Update notice invalid (No GameObject)";
                    Destroy(this.gameObject);
                }
            }
            else
            {
                debugstr = "No Update Notice";
                Destroy(this.gameObject);
            }
            Logger.Log("Update Notice, Popup: " +debugstr);
        }

        private void DestoryMyself()
        {
            Destroy(this.gameObject);
        }

    }

}
