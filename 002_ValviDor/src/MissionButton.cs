/*
 * Mission-card buttons built on NGUI's UIButton. MissionCommonButton connects the UIButton click
 * to the Clicked action, blocks repeat clicks for five seconds, and shows or hides its GameObject.
 * AwardButton and ExchangeButton only set the enabled state and the sprite names when shown.
 * MissionItem adds one of the subclasses to the button object at run time, sets Clicked, then
 * calls Show or Done.
 */
using System;
using UnityEngine;

public sealed class AwardButton : MissionCommonButton	// [备注:奖励按钮]
{

	public AwardButton()
	{;}

	public override void Show()
	{
		showCanAward();
	}

	public override void Done()
	{
		showAwardSuccess();
	}

	private void showCanAward()
	{
		base.Show();

		IsEnabled = true;
		Button.isEnabled = true;
		Button.normalSprite = "lingqujiangli";
		Button.pressedSprite = "lingqujiangli2";
	}

	private void showAwardSuccess()
	{
		base.Show();

		CancelInvoke("ResetButton");

		IsEnabled = false;
		Button.isEnabled = false;
		// Both sprites get the same name, so the disabled done button looks the same whether
		// pressed or not.
		Button.normalSprite =
		Button.pressedSprite = "yilingqu";
	}
}

public class ExchangeButton : MissionCommonButton	// [备注:兑换按钮]
{
	private const string ExchangeSpriteNormal = "lijiduihuan";
	private const string ExchangeSpritePressed = "lijiduihuan2";

	public ExchangeButton()
	{;}

	public override void Show()
	{
		base.Show();

		IsEnabled = true;
		Button.isEnabled = true;
		Button.normalSprite = ExchangeSpriteNormal;
		Button.pressedSprite = ExchangeSpritePressed;

	}
}

// 通用按钮:: 不可直接调用，作为基类型附属于某MonoBehaviour上
public class MissionCommonButton : MonoBehaviour	// [备注:混编缺陷--也就是我们所说的通用按钮]
{
	public UIButton Button;
	public System.Action Clicked;
	private EventDelegate mClickDelegate;

	public MissionCommonButton()
	{;}

	/// [备注:工具属性，用来方便控制当前射线是否可以作用到自己的一个探针]
	public bool IsEnabled
	{
		get;
		protected set;
	}

	void OnButtonClicked()
	{
		// Drops clicks while disabled, including during the window between a click and
		// ResetButton.
		if( IsEnabled == false )
		{
			return;
		}
		// With no Clicked action the click is ignored and the button stays enabled.
		if( Clicked != null )
		{
			IsEnabled = false;
			Button.isEnabled = false;

			// Blocks repeat clicks. ResetButton re-enables the button after 5 seconds unless
			// the button is shown as done meanwhile.
			Invoke("ResetButton",5.0f);
			Clicked();
		}
	}

	void ResetButton()
	{
		IsEnabled = true;
		Button.isEnabled = true;
	}

	//MonoBehaviour
	void Awake()
	{
		Button = this.GetComponent<UIButton>();
	}

	//响应submit方法，默认处理按钮
	void OnEnable()
	{
		// Adds this component's handler unless it is already in onClick. OnDisable removes
		// only that handler.
		if( mClickDelegate == null )
		{
			mClickDelegate = new EventDelegate( this, "OnButtonClicked" );
		}
		if( !Button.onClick.Contains( mClickDelegate ) )
		{
			Button.onClick.Add( mClickDelegate );
		}

		// Copies the UIButton's current state, so a button that was disabled by Done or in the
		// prefab stays blocked after it is enabled again.
		IsEnabled = Button.isEnabled;
	}

	void OnDisable()
	{
		if( Button.onClick.Count > 0 && mClickDelegate != null )
		{
			Button.onClick.Remove( mClickDelegate );
		}
	}

	// Functions
	public virtual void Show()
	{
		// Fetches the UIButton again before activating. A component added to an inactive object
		// gets Awake only on activation, and OnEnable, which SetActive triggers, already needs
		// Button set.
		Button = this.GetComponent<UIButton>();
		gameObject.SetActive( true );
	}

	public virtual void Done()
	{
		Button = this.GetComponent<UIButton>();
		gameObject.SetActive( true );
	}

	public virtual void Hide()
	{
		gameObject.SetActive( false );
	}
	//End Functions
}
