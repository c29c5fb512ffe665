/*
 * Specializes the mission button so that after the base Show it is always enabled and uses the
 * recharge normal and pressed sprite names.
 */
using UnityEngine;
public class RechargeButton : MissionCommonButton
{
    const string RechargeSpriteNormal = "lijichongzhi";
    const string RechargeSpritePressed = "lijichongzhidianji";

    public RechargeButton()
    {
    }

    public override void Show()
    {
        base.Show();

        IsEnabled = true;
        Button.isEnabled = true;

        Button.normalSprite = RechargeSpriteNormal;
        Button.pressedSprite = RechargeSpritePressed;
    }
}
