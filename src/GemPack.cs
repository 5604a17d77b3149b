/*
 * Serializable data for a purchasable gem pack, plus a one-member SimulationMode enum.
 */
using System;

[Serializable]
public class GemPack
{
    public string id;
    public int gems;
    public float price;
}

public enum SimulationMode
{
    AssetsVerified
}
