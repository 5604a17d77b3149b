/*
 * Skin rarity categories, and serializable render settings for a legendary skin.
 */
using System;
using UnityEngine;

public enum SkinRarity
{
    Common,
    Rare,
    Epic,
    Secret,
    Social,
    Level
}

[Serializable]
public class LegendarySkinData
{
    public Material Material;
    public Mesh Mesh;
    public bool Rotate;
    public GameObject Attach1;
    public GameObject Attach2;
    public bool UseTrail;
}
