/*
 * Stretches a label's line spacing so that its printed lines fill the height of the enclosing
 * UIPanel. Start and the callback overload both delay the adjustment by 0.1 s, so the label has
 * laid out its new text first. Invoke looks methods up by name, so renaming them breaks these
 * calls.
 */
using UnityEngine;

namespace UpdateNotice
{
    public class LabelAutoSpacing : MonoBehaviour {

        private UIPanel ScrollingArea;
        private UILabel Label;

        private void Awake()
        {
            Label = this.gameObject.GetComponent<UILabel>();
            ScrollingArea = this.gameObject.GetComponentInParent<UIPanel>();
        }

        void Start()
        {
            this.Invoke("AdjustSpacing",0.1f);
        }

        public void AdjustSpacing()
        {
            if (Label != null)
            {
                float panelheight = ScrollingArea.height;
                // Example: panel height 300, printed height 120, fontSize 20, spacingY 4. That
                // gives cnt = ceil(120/24) = 5 and 60 per line, so spacingY becomes 40.
                int cnt= (int)System.Math.Ceiling(Label.printedSize.y / (Label.fontSize + Label.spacingY));
                float height_per_line = (float)panelheight / cnt;
                float spacing =(int)(height_per_line - Label.fontSize);
                Label.spacingY = (int)spacing;
            }
            
        }

        /// <summary>
        /// Adjusts after the label has laid out its new text (as Start does), then calls onDone.
        /// </summary>
        public void AdjustSpacing(System.Action onDone)
        {
            // Only one callback is kept. A second call before the delay ends replaces it, and both
            // pending invokes then call the newer one.
            this.onDone = onDone;
            this.Invoke("AdjustSpacingAndCallBack", 0.1f);
        }

        private System.Action onDone;

        private void AdjustSpacingAndCallBack()
        {
            AdjustSpacing();
            if (onDone != null) onDone();
        }


    }


}
