using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page dots of a scroll view: the children are the indicator images, one per page.
/// </summary>
public class GameEngineScrollIndicators : MonoBehaviour
{
    public float inactiveAlpha = 0.3f;

    public void SetPage(int page, int pages)
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(index < pages);
            Image image = child.GetComponent<Image>();
            Color color = image.color;
            color.a = index == page ? 1f : inactiveAlpha;
            image.color = color;
            index++;
        }
    }
}
