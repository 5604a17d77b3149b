/*
 * Asset describing a skin, plus a comparer that orders skins by Rarity.
 */
using UnityEngine;
using System.Collections;

[CreateAssetMenu(fileName = "Skin",menuName = "Rush/Skin",order = 1)]
public class SkinData : ScriptableObject
{
	public string Name = "skin";

    public bool UnlockedAtStart = false;

	public Texture2D Texture;
	public Gradient TrailColor;

	public SkinRarity Rarity;
	public LegendarySkinData LegendarySkin;
}

public class SkinDataComparer : IComparer
{
	#region IComparer implementation

	public int Compare(object x, object y)
	{
		// Returns only -1, 0 or 1; rarities 3 and 1 give 2, clamped to 1, and non-SkinData
		// arguments throw on the cast.
		return Mathf.Clamp((int)((SkinData)x).Rarity - (int)((SkinData)y).Rarity, -1, 1);
	}

	#endregion
}
