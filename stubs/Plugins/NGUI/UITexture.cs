// Stand-in for NGUI's UITexture: keeps its texture; pixel-perfect takes the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
	[HideInInspector] [SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		if (mTexture != null && mTexture.width > 0 && mTexture.height > 0) SetDimensions(mTexture.width, mTexture.height);
	}
}
