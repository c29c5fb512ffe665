// Stand-in for NGUI's UISprite: keeps the atlas and sprite name; pixel-perfect takes the sprite's
// size from the atlas when the atlas lists it.
using UnityEngine;

public class UISprite : UIWidget
{
	[HideInInspector] [SerializeField] UIAtlas mAtlas;
	[HideInInspector] [SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public override void MakePixelPerfect()
	{
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp != null && sp.width > 0 && sp.height > 0) SetDimensions(sp.width, sp.height);
	}
}
