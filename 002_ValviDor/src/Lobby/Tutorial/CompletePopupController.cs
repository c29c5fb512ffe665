/*
 * On start, shows the tutorial's closing popup when local storage asks for it, clearing that flag
 * first so it appears once. The controller then destroys its own object when the popup's Destroy
 * event fires, or at once when no popup is shown.
 */
using UnityEngine;

using WithEvents;

using LeadingTutorial = Tutorial.LeadingTutorial;

namespace Lobby.Tutorial {
  public sealed class CompletePopupController : MonoBehaviour {
    private const string LOGPREFIX = "Tutorial Complete, Popup: ";

    private void Start() {
      if (LocalStorage.IsShowTutorialEnd) {
        Logger.Log(LOGPREFIX + "Should show.");
        LocalStorage.IsShowTutorialEnd = false;
        ShowPopup();
      } else {
        Logger.Log(LOGPREFIX + "Should NOT show.");
        OnEnd();
      }
    }

    private void ShowPopup() {
      try {
        GameObject tut;
        LeadingTutorial.Tail(out tut);

        Destroy destroy = tut.GetComponent<Destroy>();
        // A popup without a Destroy component could never report its close, so it is removed and
        // the failure path tears this controller down.
        if (destroy == null) { Object.Destroy(tut); throw new System.InvalidOperationException("WithEvents.Destroy is absent!"); }

        Logger.Log(LOGPREFIX + "Popup OK.");
        destroy.Event += DestroyMyself;
      } catch (System.InvalidOperationException ex) {
        Logger.Log(LOGPREFIX + ex.Message);
        OnFailure();
      }
    }

    private void OnFailure() { DestroyMyself(); }
    private void OnEnd() { DestroyMyself(); }

    private void DestroyMyself() { Object.Destroy(gameObject); }
  }
}
