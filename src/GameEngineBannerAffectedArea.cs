/*
 * Keeps a UI rect clear of the ad banner by pulling in its bottom or top edge by the banner's
 * height. It recomputes on Start and whenever the ads system reports a banner change or the screen
 * properties change. It unsubscribes from both in OnDestroy.
 */
using UnityEngine;

public class GameEngineBannerAffectedArea : MonoBehaviour
{
    public float x;
    public float y;

    void Start()
    {
        GameEngineAds.OnAdBannerChanged += OnBannerChanged;
        GameEngine.screenPropertiesChanged += OnBannerChanged;

        OnBannerChanged();
    }

    public void OnBannerChanged()
    {
        float edgeOffset = 0.0f;
        Rect bannerDimensions;
        RectTransform rectTransform = GetComponent<RectTransform>();

        if (GameEngineSingleton<GameEngineAds>.Instance.GetCurrentBannerDimensions(out bannerDimensions))
        {
            // Banner pixels are scaled into this rect's units: a rect 1920 units tall on a
            // 960-pixel screen with a 50-pixel banner gives an offset of 100.
            edgeOffset = rectTransform.rect.height / Screen.height * bannerDimensions.height;
        }

        if (edgeOffset == 0.0f)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, 0.0f);
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, 0.0f);
        }
        else
        {
            if (GameEngineSingleton<GameEngineAds>.Instance.bannerOnTop == false)
            {
                rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, edgeOffset);
            }
            else
            {
                rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -edgeOffset);
            }
        }
    }

    // Standard Unity methods
    // ===============================================================================

    public void OnDestroy()
    {
        GameEngineAds.OnAdBannerChanged -= OnBannerChanged;
        GameEngine.screenPropertiesChanged -= OnBannerChanged;
    }
}
