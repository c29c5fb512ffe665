/*
 * Displays the connection type, a signal sprite and the measured delay by polling LocalStorage
 * each frame and redrawing only when a value differs from the last one seen. Update makes two
 * independent checks, one on the delay and one on connection type and strength. networkSpriteName
 * links them, since the type check picks the sprite prefix that the delay check reuses. Show
 * toggles the panel and a Background button in the root hides it.
 */
#region Using Directives

using System.Text;
using UnityEngine;

#endregion

public class NetworkTime : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Seeded with -1 and 1 so the first Update usually redraws both blocks.
    /// </summary>
    private int lastApnState = -1;
    private int lastNetworkStrength = -1;
    private uint lastnetworkDelayTime = 1;
    private UILabel nameLabel;
    private string networkSpriteName = "wifi";
    private UISprite networkSprite;
    private UILabel timeLabel;

    #endregion

    #region Mono

    private void Awake()
    {
        networkSprite = transform.FindChild("network").GetComponent<UISprite>();
        nameLabel = transform.FindChild("name").GetComponent<UILabel>();
        timeLabel = transform.FindChild("time").GetComponent<UILabel>();
        transform.root.FindChild("Background").GetComponent<UIButton>().onClick.Add(new EventDelegate(Hide));
    }

    private void Update()
    {
        if (lastnetworkDelayTime != LocalStorage.networkDelayTime)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(LocalStorage.networkDelayTime);
            builder.Append("ms");

            timeLabel.text = builder.ToString();
            lastnetworkDelayTime = LocalStorage.networkDelayTime;

            // Up to 100 ms gives level 4, up to 200 gives 3, up to 350 gives 2, anything higher 1;
            // 150 ms with prefix wifi yields sprite wifi3.
            int level = 1;
            if (lastnetworkDelayTime <= 100)
            {
                level = 4;
            }
            else if (lastnetworkDelayTime <= 200)
            {
                level = 3;
            }
            else if (lastnetworkDelayTime <= 350)
            {
                level = 2;
            }
            else if (lastnetworkDelayTime <= 500)
            {
                level = 1;
            }
            else
            {
                level = 1;
            }

            builder = new StringBuilder();
            builder.Append(networkSpriteName);
            builder.Append(level);
            networkSprite.spriteName = builder.ToString();

            nameLabel.text = networkSpriteName == "wifi"
                ? "WIFI网络"
                : "移动网络";
        }

        // Runs after the delay block, so when both change in one frame the sprite ends up built
        // from networkStrength.
        if (lastApnState != LocalStorage.CurrentApn || lastNetworkStrength != LocalStorage.networkStrength)
        {
            string network = "null";
            switch (LocalStorage.CurrentApn)
            {
                // With no signal networkSpriteName keeps its previous prefix, so the sprite
                // becomes that prefix plus 0.
                case 0:
                {
                    network = "无信号";
                    timeLabel.text = string.Empty;
                    break;
                }
                case 1:
                {
                    networkSpriteName = "wifi";
                    network = "WIFI网络";
                    break;
                }
                default:
                {
                    networkSpriteName = "mobileNetwork";
                    network = "移动网络";
                    break;
                }
            }

            if (LocalStorage.CurrentApn == 0)
            {
                networkSprite.spriteName = networkSpriteName + "0";
            }
            else
            {
                networkSprite.spriteName = networkSpriteName + LocalStorage.networkStrength;
            }

            nameLabel.text = network;

            lastApnState = LocalStorage.CurrentApn;
            lastNetworkStrength = LocalStorage.networkStrength;
        }
    }

    #endregion

    #region Methods

    public void Show()
    {
        // While inactive Update does not run, so labels refresh only after the panel is shown
        // again.
        gameObject.SetActive(!gameObject.activeInHierarchy);
    }

    private void Hide()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

	#endregion
}
