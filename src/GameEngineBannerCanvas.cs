/*
 * Every 0.1 seconds moves this object to the end of its parent's children, so UI draws it above
 * its siblings.
 */
using UnityEngine;

public class GameEngineBannerCanvas : MonoBehaviour
{
    #region Member Attributes

    public float updateTime;

    #endregion

    #region Standard Unity methods

    private void Update()
    {
        updateTime -= Time.deltaTime;
        if (updateTime < 0.0f)
        {
            updateTime = 0.1f;
            transform.SetAsLastSibling();
        }
    }
    #endregion
}
