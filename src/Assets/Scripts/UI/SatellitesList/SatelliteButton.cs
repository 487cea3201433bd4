/*
 * List row for one satellite that opens its detail page through the manager on click, and keeps
 * its checkbox on while any of its curves is displayed, using a count that curve buttons update.
 */
using CoverageDataManager.Core.Database;
using UnityEngine;

public class SatelliteButton : UIDropDownItem
{
    [SerializeField]
    private UILabel SatelliteName;
    [SerializeField]
    private GameObject Checkbox;
    private UISprite Checksprite;
    [SerializeField]
    private UISprite Background;

    private Satellite mSatellite = null;
    /// <summary>
    /// Count of open curves; DisplayCurve twice then HideCurve once leaves 1, so the checkbox stays
    /// on.
    /// </summary>
    private int mNbDisplayedCurve;

    public Satellite Satellite
    {
        get { return mSatellite; }
        set
        {
            mSatellite = value;
            SatelliteName.text = mSatellite.Informations.Title;
        }
    }

    public SatellitesListManager Manager { get; set; }

    void Awake()
    {
        Checksprite = Checkbox.GetComponentInChildren<UISprite>();
    }

    void Start()
    {
        mNbDisplayedCurve = 0;
    }

    void OnClick()
    {
        Manager.DisplaySatellite(Satellite, this);
    }

    public void DisplayCurve()
    {
        mNbDisplayedCurve++;
        Checksprite.spriteName = "operational-check-on";
    }

    public void HideCurve()
    {
        // Clamped at zero, so extra hides never make the count negative.
        if (mNbDisplayedCurve > 0)
        {
            mNbDisplayedCurve--;
        }
        if (mNbDisplayedCurve == 0)
        {
            Checksprite.spriteName = "operational-check-off";
        }
    }

    public void ResetCurves()
    {
        mNbDisplayedCurve = 0;
        Checksprite.spriteName = "operational-check-off";
    }

    /// <summary>
    /// Takes three descending depths: a start of 5 gives 5, 4 and 3, and returns 2.
    /// </summary>
    public override int UpdateDepth(int startDepth)
    {
        SatelliteName.depth = startDepth--;
        Checksprite.depth = startDepth--;
        Background.depth = startDepth--;
        return startDepth;
    }
}
