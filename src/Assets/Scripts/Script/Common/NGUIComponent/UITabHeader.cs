/*
 * Colours a tab header white while its page is open and gray otherwise; setting OpenedHeader
 * recolours it immediately.
 */
using UnityEngine;

public class UITabHeader : MonoBehaviour
{
    public UIWidget[] TabWidgets;

    private UITabPage mPage;
    private UIWidget mSprite;
    private bool mOpened;
    private bool mStarted = false;

    #region Property
    public UITabPage Page { get { return mPage; } set { mPage = value; } }
    /// <summary>
    /// Lazily caches the first UIWidget on this object or its children; UpdateHeader tolerates a
    /// null result.
    /// </summary>
    public UIWidget Sprite
    {
        get
        {
            if (mSprite == null)
                mSprite = GetComponentInChildren<UIWidget>();

            return mSprite;
        }
    }
    public bool OpenedHeader { get { return mOpened; } set { mOpened = value; UpdateHeader(); } }
    #endregion

    void Start()
    {
    }

    public void UpdateHeader()
    {
        if (Sprite != null)
            Sprite.color = mOpened ? Color.white : Color.gray;

        // TabWidgets must be assigned; each entry gets the same colour as the sprite.
        foreach (var item in TabWidgets)
            item.color = mOpened ? Color.white : Color.gray;
    }
}
