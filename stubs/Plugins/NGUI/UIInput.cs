// Stand-in for NGUI's UIInput: keeps the typed value, shows it on its label and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	static UIInput current;

	public UILabel label;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[HideInInspector] [SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}
}
