/*
 * Runs the broke-shop entry button. Clicking it or its parent opens the store and records the
 * current marquee text as seen. While enabled, it listens for LocalStorage config changes, showing
 * the button with new text or hiding it.
 */
using UnityEngine;
using Lobby;

/// <summary>
///破产商店入口按钮
/// </summary>
public class BrokeShopAccess : MonoBehaviour
{
    UIButton button;
    UILabel lbMarqueeText;
    // Use this for initialization
    void Start()
    {
        button = GetComponent<UIButton>();
        lbMarqueeText = transform.FindChild("Label").GetComponent<UILabel>();
        // EventDelegate.Set replaces existing handlers, so the parent button's earlier onClick
        // delegates are dropped.
        EventDelegate.Set(button.onClick, () =>
        {
            OpengShop();
        }
        );
        //点击入口父类开启半价活动商店
        EventDelegate.Set(transform.parent.GetComponent<UIButton>().onClick, () =>
                                             {
            OpengShop();
        }
        );
    }

    private void OpengShop()
    {
        // Hides the button by zeroing the alpha of its default color, while leaving it active.
        Color c = button.defaultColor;
        c.a = 0f;
        button.defaultColor = c;
        StoreNew.ShowStore(0);
        // Saving the text as seen keeps the button hidden on later config changes until the
        // marquee text differs.
        if (LocalStorage.LocalBrokeShopConfig != null && LocalStorage.LocalBrokeShopConfig.marqueeText != null)
            LocalStorage.brokeShopMarqueeText = LocalStorage.LocalBrokeShopConfig.marqueeText;
    }



    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled button ignores
        // config changes.
        LocalStorage.LocalBrokeShopConfigChanged += LocalBrokeShopConfigChanged;
    }

    private void OnDisable()
    {
        LocalStorage.LocalBrokeShopConfigChanged -= LocalBrokeShopConfigChanged;
    }


    // 半价商店文案
    private void LocalBrokeShopConfigChanged()
    {
        if (LocalStorage.LocalBrokeShopConfig == null)
        {
            Color c = button.defaultColor;
            c.a = 0f;
            button.defaultColor = c;
        }
        else
        {
            // Shows the button only for text not yet seen; the same text leaves its current state
            // unchanged.
            if (LocalStorage.brokeShopMarqueeText == null || LocalStorage.brokeShopMarqueeText != LocalStorage.LocalBrokeShopConfig.marqueeText)
            {
                Color c = button.defaultColor;
                c.a = 1f;
                button.defaultColor = c;

                string strMarqueeText = LocalStorage.LocalBrokeShopConfig.marqueeText;
                lbMarqueeText.text = strMarqueeText;
            }
        }
    }
}
