/// <summary>
/// Ad banner placement; BuildWorld sets AdsManager's to Bottom.
/// </summary>
public enum BannerPosition
{
    Default,
    Bottom,
    Top
}
