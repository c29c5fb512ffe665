// Stand-in for NGUI's UISpriteAnimation: steps the UISprite on its object through the atlas
// sprites whose names start with namePrefix, on the virtual clock.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	[HideInInspector] [SerializeField] protected int mFPS = 30;
	[HideInInspector] [SerializeField] protected string mPrefix = "";
	[HideInInspector] [SerializeField] protected bool mLoop = true;

	protected UISprite mSprite;
	protected float mStartTime;
	protected int mIndex = -1;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public string namePrefix
	{
		get { return mPrefix; }
		set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } }
	}

	/// <summary>False once a non-looping run ends, or when there are not two frames to play.</summary>
	public bool isPlaying
	{
		get { return mActive && mSpriteNames.Count > 1; }
	}

	void OnEnable()
	{
		RebuildSpriteList();
		mActive = true;
		mIndex = -1;
		mStartTime = Time.time;
	}

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0) return;
		int frame = (int)((Time.time - mStartTime) * mFPS);
		if (frame >= mSpriteNames.Count)
		{
			if (mLoop) frame %= mSpriteNames.Count;
			else { frame = mSpriteNames.Count - 1; mActive = false; }
		}
		if (frame != mIndex)
		{
			mIndex = frame;
			mSprite.spriteName = mSpriteNames[frame];
		}
	}

	void RebuildSpriteList()
	{
		mSpriteNames.Clear();
		foreach (UISprite s in GetComponents<UISprite>()) { mSprite = s; break; }
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UISpriteData sd in mSprite.atlas.spriteList)
			if (string.IsNullOrEmpty(mPrefix) || sd.name.StartsWith(mPrefix)) mSpriteNames.Add(sd.name);
		mSpriteNames.Sort(System.StringComparer.Ordinal);
	}
}
