/*
 * Shows one attribute as a label and value pair in a drop-down list, with the value placed just
 * after the label's rendered width.
 */
using static CoverageDataManager.Core.Database.Identity;
using UnityEngine;

public class InfoLabel : UIDropDownItem
{
    [SerializeField]
    private UILabel Label;
    [SerializeField]
    private UILabel Value;

    // Use this for initialization
    void Start ()
	{
    }

    public void DisplayAttribute(Attribute pSatAttr)
    {
        Label.text = pSatAttr.Label + " : ";
        Value.text = pSatAttr.Value;
        Bounds labelBounds = NGUIMath.CalculateRelativeWidgetBounds(Label.transform);
        Vector3 valuePosition = Value.transform.localPosition;

        // Example: a label width of 50, scale 2 and label x of 10 put the value at x 110.
        valuePosition.x = (labelBounds.size.x * Label.transform.localScale.x + Label.transform.localPosition.x);
        Value.transform.localPosition = valuePosition;
    }

    /// <summary>
    /// Starting at 10: Label gets 10, Value gets 9, and 8 is returned.
    /// </summary>
    public override int UpdateDepth(int startDepth)
    {
        Label.depth = startDepth--;
        Value.depth = startDepth--;
        return startDepth;
    }
}
