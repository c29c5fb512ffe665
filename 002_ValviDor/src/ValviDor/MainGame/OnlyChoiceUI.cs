/*
 * Toggles a single Container object through NGUITools, hiding it at Start; Show and Hide do
 * nothing while Container is unassigned.
 */
namespace ValviDor.MainGame
{
    using UnityEngine;

    public class OnlyChoiceUI : MonoBehaviour
    {
		private const string LOGPREFIX = "Game, Only Choice: ";

		public GameObject Container;

        void Start() 
        {
			Hide();
        }

		public void Hide()
		{
			if (Container != null)
				NGUITools.SetActive(Container, false);
        }

		public void Show()
		{
			if (Container != null)
				NGUITools.SetActive(Container, true);
        }
    }
}
