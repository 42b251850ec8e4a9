namespace GoogleMobileAds.Api
{
    // refer to Google SDK to the description of AdPosition
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    /// <summary>
    /// Unknown comes first, so it is the default value.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
    /// <summary>
    /// CustomTemplate is the only native ad type listed.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
}
