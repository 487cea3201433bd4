/*
 * Colours its object from a checked flag and the hover state. A press flips the flag, and hover
 * switches between hover and plain tints through TweenColor, while setting IsChecked applies the
 * plain colour at once.
 */
using UnityEngine;

public class UIToggleColoredButton : MonoBehaviour
{
    protected bool mInitDone;
    protected bool mStarted = false;
    protected bool mHighlighted = false;

    [HideInInspector][SerializeField]protected bool mIsChecked = false;


    public Color Normal = Color.white;
    public Color HoverNormal = new Color(0.6f, 1f, 0.2f, 1f);
    public Color Checked = Color.grey;
    public Color HoverChecked = new Color(0.6f, 1f, 0.2f, 1f);

    public float duration = 0.2f;

    public bool IsChecked
    {
        get
        {
            return mIsChecked;
        }
        set
        {
            // Assigning through the property writes the colour instantly; OnPress flips the field
            // directly and tweens instead.
            mIsChecked = value;
            SetColor(NormalColor);
        }
    }

    private Color NormalColor { get { return IsChecked ? Checked : Normal; } }
    private Color HoverColor { get { return IsChecked ? HoverChecked : HoverNormal; } }

    void Start()
    {
        mStarted = true;
        OnEnable();
    }

    /// <summary>
    /// Runs after Start and on each re-enable; it queries the highlight again only if the last
    /// hover left the object highlighted.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (mStarted && mHighlighted)
        {
            OnHover(UICamera.IsHighlighted(gameObject));
        }
    }

    /// <summary>
    /// Stops any colour tween and gives it the normal colour, so a re-enabled button does not carry
    /// on with a hover tint.
    /// </summary>
    void OnDisable()
    {
        TweenColor tweenColor = gameObject.GetComponent<TweenColor>();
        if (tweenColor != null)
        {
            tweenColor.color = NormalColor;
            tweenColor.enabled = false;
        }
    }

    /// <summary>
    /// Tries a UIWidget, then the renderer's material, then a light; with none of these it logs a
    /// warning and disables this script, which stops OnPress and OnHover.
    /// </summary>
    protected void SetColor(Color pValue)
    {
        mInitDone = true;

        UIWidget widget = gameObject.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = pValue;
        }
        else
        {
            Renderer ren = gameObject.renderer;
            if (ren != null)
            {
                ren.material.color = pValue;
            }
            else
			{
				Light light = gameObject.light;

				if (light != null)
				{
					light.color = pValue;
				}
				else
				{
					Debug.LogWarning(NGUITools.GetHierarchy(gameObject) + " has nothing for UIButtonColor to color", this);
					enabled = false;
				}
			}
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && isPressed)
        {
            mIsChecked = !mIsChecked;
            // The flag is already flipped, so the tween targets the new state's colour, using the
            // hover variant while the pointer is still over the object.
            TweenColor.Begin(gameObject, duration, UICamera.IsHighlighted(gameObject) ? HoverColor : NormalColor);
        }
    }

    protected virtual void OnHover(bool isOver)
    {
        if (enabled)
        {
            TweenColor.Begin(gameObject, duration, isOver ? HoverColor : NormalColor);
            mHighlighted = isOver;
        }
    }
}
