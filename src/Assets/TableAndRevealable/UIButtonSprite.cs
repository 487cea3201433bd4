/*
 * Toggles a sprite between checked and unchecked images on press, and swaps to the hover variants
 * while the pointer is over it.
 */
using UnityEngine;

/// <summary>
/// Lite version of the UICheckBox that allows you to click on a Sprite only and
/// switch the sprite accordingly
/// </summary>
public class UIButtonSprite : MonoBehaviour {
	
	public UISprite Target;
    public string NormalSprite;
    public string CheckedSprite;
    public string HoverNormalSprite;
    public string HoverCheckedSprite;

    public bool IsChecked
    {
        get { return mIsChecked; }
        set
        {
            // Applies the non-hover sprite of the new state and resizes it to its pixel size.
            mIsChecked = value;
            Target.spriteName = NormalTexture;
            Target.MakePixelPerfect();
        }
    }

    [HideInInspector]
    [SerializeField] private bool mIsChecked;

    private string NormalTexture
    {
        get { return IsChecked ? CheckedSprite : NormalSprite; }
    }

    private string HoverTexture
    {
        get { return IsChecked ? HoverCheckedSprite : HoverNormalSprite; }
    }

    void OnEnable()
    {
        if (Target != null)
        {
            Target.spriteName = UICamera.IsHighlighted(gameObject) ? HoverTexture : NormalTexture;
        }
    }
	
	void Start () {
		
		// Falls back to the first UISprite among the children, then reuses OnEnable to show the
		// initial image.
		if (Target == null)
		{
			Target = GetComponentInChildren<UISprite>();
		}
		OnEnable();
	}

    void OnHover(bool isOver)
    {
        if (enabled && Target != null)
        {
            Target.spriteName = isOver ? HoverTexture : NormalTexture;
            Target.MakePixelPerfect();
        }
    }

    void OnPress(bool pressed)
    {
        // Toggles on press down only; the release call passes false and changes nothing.
        if (enabled && Target != null && pressed)
            IsChecked = !IsChecked;
    }
}
