// Stand-in for NGUI's UILabel: keeps its text and look; measures the text as if each character
// were fontSize wide, wrapping at the width unless it resizes freely.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[HideInInspector] [SerializeField] string mText = "";
	[HideInInspector] [SerializeField] int mFontSize = 16;
	[HideInInspector] [SerializeField] int mSpacingY = 0;
	[HideInInspector] [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[HideInInspector] [SerializeField] UIFont mFont;
	Vector2 mPrintedSize;

	public bool applyGradient;
	public Color effectColor = Color.black;
	public Effect effectStyle = Effect.None;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public bool useFloatSpacing;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			Measure();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Max(value, 0); Measure(); }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; Measure(); }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; Measure(); }
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public Vector2 printedSize
	{
		get { return mPrintedSize; }
	}

	public override int width
	{
		get { return base.width; }
		set { base.width = value; if (mOverflow != Overflow.ResizeFreely) Measure(); }
	}

	void Measure()
	{
		string plain = NGUIText.StripSymbols(mText);
		int perLine = mOverflow == Overflow.ResizeFreely || mFontSize == 0 ? int.MaxValue : Mathf.Max(1, mWidth / mFontSize);
		int lines = 0, widest = 0;
		foreach (string line in plain.Split('\n'))
		{
			int n = line.Length;
			lines += n == 0 ? 1 : (n + perLine - 1) / perLine;
			widest = Mathf.Max(widest, Mathf.Min(n, perLine));
		}
		mPrintedSize = new Vector2(widest * mFontSize, lines * mFontSize + (lines - 1) * mSpacingY);
		// In this stub, ShrinkContent and ClampContent only measure the text and leave the size
		// and font size alone, while NGUI shrinks the text to fit under ShrinkContent.
		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(2, Mathf.CeilToInt(mPrintedSize.x));
			mHeight = Mathf.Max(2, Mathf.CeilToInt(mPrintedSize.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(2, Mathf.CeilToInt(mPrintedSize.y));
		}
	}
}
