// Stand-in for NGUI's UIButtonColor: the button states and the colour each gives the target widget.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose widget shows the state; this object when left empty.</summary>
	[HideInInspector] public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] Color mDefaultColor = Color.white;
	[System.NonSerialized] bool mDefaultColorSet;
	[System.NonSerialized] UIWidget mWidget;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
			mDefaultColorSet = true;
			if (mState == State.Normal && mWidget != null) mWidget.color = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	void Awake() { Init(); }

	/// <summary>
	/// Finds the target's widget (and sprite) and takes its look as the normal one; a widget added
	/// later is found on the next use.
	/// </summary>
	protected void Init()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
		if (mWidget == null)
		{
			foreach (UIWidget w in tweenTarget.GetComponents<UIWidget>())
			{
				mWidget = w;
				if (!mDefaultColorSet) mDefaultColor = w.color;
				break;
			}
		}
		OnInit();
	}

	protected virtual void OnInit() { }

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	public virtual void SetState(State state, bool instant)
	{
		Init();
		if (mState == state) return;
		mState = state;
		if (mWidget == null) return;
		switch (state)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}
}
