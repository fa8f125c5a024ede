using UnityEngine;

/// <summary>
/// One newsfeed entry from the app config, with its cached or downloaded images.
/// </summary>
public class GameEngineNewsfeedFeed
{
    public bool isEnabled;
    public string name;
    public string linkUrl;
    public string linkAnalyticsUrl;
    public string imageLocalFileNameLandscape;
    public string imageLocalFileNamePortrait;
    public string imageLocalFilePathLandscape;
    public string imageLocalFilePathPortrait;
    public string imageUrlLandscape;
    public string imageUrlPortrait;
    public Texture2D imageTextureLandscape;
    public Texture2D imageTexturePortrait;
}
