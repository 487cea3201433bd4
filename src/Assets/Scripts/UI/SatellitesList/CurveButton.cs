/*
 * Drop-down row for one coverage curve: a click flips the curve's open flag, asks CurvesManager to
 * show or hide it, and updates this row's checkbox and the owning satellite button's count of open
 * curves.
 */
using CoverageDataManager.Core.Database;
using System.IO;
using UnityEngine;

public class CurveButton : UIDropDownItem
{
    [SerializeField]
    private UILabel Label;
    [SerializeField]
    private GameObject Checkbox;
    private UISprite Checksprite;

    private Coverage mCurve = null;

    public SatelliteButton SatelliteBtn = null;
    /// <summary>
    /// The setter fills the label and checkbox from the curve, so it needs Checksprite, which Awake
    /// finds.
    /// </summary>
    public Coverage Curve
    {
        get { return mCurve; }
        set
        {
            mCurve = value;
            Label.text = mCurve.Name;
            Checksprite.spriteName = mCurve.IsOpened ? "operational-check-on" : "operational-check-off";
        }
    }

    public float SatellitePosition { get; set; }
    // Use this for initialization

    void Awake()
    {
        Checksprite = Checkbox.GetComponentInChildren<UISprite>();
    }

    void Start()
    {
    }

    void OnClick() {
        mCurve.IsOpened = !mCurve.IsOpened;
        ToggleCurve();
    }

    /// <summary>
    /// Passes the GXT file name without extension, the display path, SatellitePosition and the new
    /// open state to the CurvesManager coroutine, then adds to or takes from SatelliteBtn's count.
    /// </summary>
    public void ToggleCurve()
    {
        StartCoroutine(CurvesManager.Instance.ActiveCurve(Path.GetFileNameWithoutExtension(Curve.GxtPath), Curve.DisplayPath, SatellitePosition, mCurve.IsOpened));
        Checksprite.spriteName = mCurve.IsOpened ? "operational-check-on" : "operational-check-off";
        if (mCurve.IsOpened)
        {
            SatelliteBtn.DisplayCurve();
        }
        else
        {
            SatelliteBtn.HideCurve();
        }
    }

    /// <summary>
    /// Returns startDepth unchanged, so this row uses no depth slots.
    /// </summary>
    public override int UpdateDepth(int startDepth)
    {
        return startDepth;
    }
}
