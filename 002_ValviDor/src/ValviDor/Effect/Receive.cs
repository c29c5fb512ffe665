/*
 * Shows a single received reward. SetIcon hides all three icon objects, then turns on the bean or
 * diamond object. For any other IconType it shows the generic sprite, with a name and size picked
 * from a table. SetPrompt writes the name×amount caption, and the Confirm child button destroys
 * the whole object when clicked.
 */
using UnityEngine;

namespace ValviDor.Effect
{
	public class Receive : MonoBehaviour
	{
		public enum IconType
		{
			Default,
			GiftPack,
			Bean,
			Diamond,
            Charm,
            Tool_RememberCard,
            Ticket_QBi,
            Ticket_Huafei,
            Ticket_Shiwu,
            Ticket_Zuanshi,
		}

		public GameObject IconBean;
		public GameObject IconDiamond;
		public UISprite IconGenericSprite;
		public UILabel Prompt;

		public void SetIcon(IconType type)
		{
			// All three are hidden first so that a repeated call leaves only the newly chosen icon
			// visible.
			this.IconBean.SetActive(false);
			this.IconDiamond.SetActive(false);
			this.IconGenericSprite.gameObject.SetActive(false);

			switch (type)
			{
			case IconType.Bean:
				this.IconBean.SetActive(true);
				break;
			case IconType.Diamond:
				this.IconDiamond.SetActive(true);
				break;
            default:
                string name;
                float width;
                float height;
			    
                // Table sizes are scaled before use. For example, charm 332×339 becomes
                // 298.8×305.1, which the int casts below truncate to 298×305.
                const float IconScale = 0.9f;

			    switch (type)
			    {
					case IconType.Charm:
			            name = "charm";
			            width = 332;
			            height = 339;
			            break;
					case IconType.Tool_RememberCard:
			            name = "remembercard";
			            width = 245;
			            height = 248;
			            break;
					case IconType.Ticket_QBi:
			            name = "ticket_qbi";
			            width = 251;
			            height = 298;
			            break;
					case IconType.Ticket_Huafei:
			            name = "ticket_huafei";
			            width = 251;
			            height = 298;
			            break;
					case IconType.Ticket_Shiwu:
			            name = "ticket_shiwu";
			            width = 251;
			            height = 298;
			            break;
					case IconType.Ticket_Zuanshi:
			            name = "ticket_zuanshi";
			            width = 251;
			            height = 298;
			            break;
			        // Default, GiftPack and any type not listed above all use the giftpack sprite
			        // and size.
			        default:
			            name = "giftpack";
			            width = 289;
			            height = 281;
			            break;
			    }
			    // The prefix is added once here for every table entry, so charm becomes
			    // receive_charm.
			    name = "receive_" + name;
			    width *= IconScale;
                height *= IconScale;
                this.IconGenericSprite.gameObject.SetActive(true);
			    this.IconGenericSprite.spriteName = name;
				this.IconGenericSprite.width = (int)width;
				this.IconGenericSprite.height = (int)height;
				break;
			}
		}

		public void SetPrompt(string name, int amount)
		{
			this.Prompt.text = string.Format("{0}×{1}", name, amount);
		}

		private void Awake()
		{
			// Requires a child named Confirm that carries a UIButton; clicking it destroys this
			// popup's entire GameObject, not just the button.
			this.transform.FindChild("Confirm").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
			{
				Destroy(this.gameObject);
			}));
		}
	}
}
