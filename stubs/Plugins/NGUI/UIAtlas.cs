// Stand-in for NGUI's UIAtlas: the list of sprites an atlas holds.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[HideInInspector] [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return mSprites.Find(s => s.name == name);
	}
}
