/*
 * Fills one gift entry's widgets from a GiftItem: icon sprite, charm change, price, and a discount
 * badge that is hidden when the price equals the original price.
 */
using UnityEngine;

public class GiftItemUI : MonoBehaviour {

    public GiftItem info;

    public UISprite icon;

    public UILabel beanCost;

    public UILabel chamCount;

    public GameObject pop;
    public UILabel popText;


    public void SetInfo(GiftItem iteminfo)
    {
        this.info = iteminfo;
        this.icon.spriteName = this.info.animation;
        this.icon.MakePixelPerfect();
        this.chamCount.text = Helper.GetDeltaString(this.info.charm);
        this.beanCost.text = this.info.price.ToString();
        if (iteminfo.price == iteminfo.originalprice)
        {
            this.pop.SetActive(false);

        } 
        else
        {
           // The discount is expressed in tenths of the original price; when its default text is
           // longer than three characters it is formatted with one decimal place.
           float discount = iteminfo.price / iteminfo.originalprice * 10;
            if (discount.ToString().Length > 3) {
                this.pop.GetComponentInChildren<UILabel>().text = discount.ToString("f1") + "折";
            }
            else {
                this.pop.GetComponentInChildren<UILabel>().text = discount + "折";
            }
        }
        
        
    }
}
