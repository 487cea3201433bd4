/*
 * Ties a page's visibility to its Content object and keeps the header colour in step with it.
 */
using UnityEngine;

public class UITabPage : MonoBehaviour
{
    public GameObject Content;
    private UITabHeader mHeader;

    #region Property
    public UITabHeader Header
    {
        get
        {
            if (mHeader == null)
            {
                mHeader = GetComponentInChildren<UITabHeader>();
                // Back-link read by UITabPanel.ToggleTabPanel; it is set only when this getter
                // first runs, which ActivatedPage triggers during the panel's page ordering.
                mHeader.Page = this;
            }
            return mHeader;
        }
    }
    public bool ActivatedPage
    {
        get
        {
            return Content.active;
        }
        set
        {
            NGUITools.SetActive(Content, value);
            Header.OpenedHeader = value;
        }
    }
    #endregion

    void Start()
    {
    }
}
