// Stand-in for NGUI's UIButton: runs onClick on a click unless disabled, and shows the sprite of
// its state on the target sprite (the normal one is the sprite's name when first seen).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[System.NonSerialized] bool mClickable = true;
	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] string mNormalSprite;
	[HideInInspector] [SerializeField] string mPressedSprite;
	[HideInInspector] [SerializeField] string mDisabledSprite;

	/// <summary>Off while the component is disabled or the button has been switched off.</summary>
	public override bool isEnabled
	{
		get { return enabled && mClickable; }
		set
		{
			if (isEnabled == value) return;
			mClickable = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get
		{
			Init();
			return mNormalSprite;
		}
		set
		{
			Init();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set { mPressedSprite = value; if (mState == State.Pressed) SetSprite(value); }
	}

	public string disabledSprite
	{
		get { return mDisabledSprite; }
		set { mDisabledSprite = value; if (mState == State.Disabled) SetSprite(value); }
	}

	protected override void OnInit()
	{
		if (mSprite != null) return;
		foreach (UISprite s in tweenTarget.GetComponents<UISprite>()) { mSprite = s; break; }
		if (mSprite != null && mNormalSprite == null) mNormalSprite = mSprite.spriteName;
	}

	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}

	public override void SetState(State state, bool immediate)
	{
		Init();
		if (mState == state) return;
		base.SetState(state, immediate);
		switch (state)
		{
			case State.Normal:
			case State.Hover: SetSprite(mNormalSprite); break;
			case State.Pressed: SetSprite(mPressedSprite); break;
			case State.Disabled: SetSprite(mDisabledSprite); break;
		}
	}

	void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp) mSprite.spriteName = sp;
	}
}
