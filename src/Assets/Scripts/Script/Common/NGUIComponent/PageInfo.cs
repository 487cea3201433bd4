/*
 * Fills a sliding side page from a satellite record and animates it in and out. Assigning
 * Satellite clears and rebuilds three sections: one information row per attribute of the first
 * characteristic, then downlink and uplink rows that hold two curves each. Open and Close start a
 * position tween whose finish calls ChangeMode, so IsOpened flips only once the animation ends,
 * and requests made while a tween runs are dropped. Setting the description text raises a flag
 * that LateUpdate consumes to refit the description's collider.
 */
using UnityEngine;
using System;

public class PageInfo : MonoBehaviour
{
    [Serializable]
    public class PageSection
    {
        public UIDropDownListPanel Section;
        #region Property
        /// <summary>
        /// Unity does not serialize properties, so this starts empty from the constructor and
        /// tracks only rows created at runtime; ClearSection destroys exactly these.
        /// </summary>
        public System.Collections.Generic.List<Transform> Contents { get; set; }
        #endregion
        public UISprite Indicator;
        public UIWidget Background;


        public PageSection()
        {
            Contents = new System.Collections.Generic.List<Transform>();
        }
    }

    public UILabel Title;
    public UIDraggablePanel ScrollArea;
    public UILabel Description;
    /// <summary>
    /// Set when the description text changes; LateUpdate refits the collider and clears it, so the
    /// work runs once per change.
    /// </summary>
    private bool mUpdateDescCollider;

    public PageSection Informations;
    public PageSection DownlinkSection;
    public PageSection UplinkSection;

    public GameObject InformationItem;
    public GameObject CoverageItem;

    /// <summary>
    /// Last tween started by Open or Close; while it is still enabled, further open or close
    /// requests are ignored.
    /// </summary>
    private TweenPosition mTweener;

    #region Accessor
    public bool IsOpened { get; set; }
    #endregion

    #region Action
    /// <summary>
    /// Initialised to empty lambdas so they can be invoked without null checks.
    /// </summary>
    public Action OnRevealBegin = () => { }, OnRevealComplete = () => { }, OnHideBegin = () => { }, OnHideComplete = () => { }; 
    #endregion

    private float mTweenDuration = 0.3f;

    /// <summary>
    /// Write-only: assigning a record rebuilds all sections at once. Button must already hold the
    /// right value, because SetLinks copies it into every curve row at that moment.
    /// </summary>
    public CoverageDataManager.Core.Database.Satellite Satellite
    {
        set
        {
            SetIdentity(value.Informations);
            SetLinks(value.Coverages, value.Longitude);
        }
    }

    public SatelliteButton Button { get; set; }

    // Use this for initialization
    void Start()
    {
        IsOpened = false;
    }

    void LateUpdate()
    {
        if (mUpdateDescCollider)
        {
            // Measures all widgets under Description, so the box collider matches the text as laid
            // out after the change.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Description.transform);

            BoxCollider c = Description.GetComponent<BoxCollider>();
            c.extents = bounds.extents;
            c.center = bounds.center;
            mUpdateDescCollider = false;
        }
    }

    /// <summary>
    /// With no characteristics the section stays empty and its background depth resets to 0.
    /// </summary>
    private void SetIdentity(CoverageDataManager.Core.Database.Identity pIdentity)
    {
        Title.text = pIdentity.Title;
        Description.text = pIdentity.Description;
        mUpdateDescCollider = true;
        // CleanUp
        ClearSection(Informations);
        // n numbers row names from 2 upwards; depth is threaded so each UpdateDepth call receives
        // the value returned by the previous row.
        int n = 2, depth = 0;
        // Guards the [0] index; only the first characteristic's attributes become rows.
        if (pIdentity.Characteristics.Length > 0)
        {
            foreach (var attribute in pIdentity.Characteristics[0].Attributes)
            {
                GameObject item = Instantiate(InformationItem) as GameObject;
                item.name = n + "-Characteristic";
                item.transform.parent = Informations.Section.transform; // <- Autocentre sur grille/tableau
                // Scale and position are reset after reparenting so every row starts from the same
                // local transform.
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;

                InfoLabel il = item.GetComponent<InfoLabel>();
                il.DisplayAttribute(attribute);
                depth = il.UpdateDepth(depth);
				Informations.Contents.Add(item.transform);
                n++;
            }
        }

		// Background takes the depth returned by the last row, or 0 when none were made.
		Informations.Background.depth = depth;
    }

    /// <summary>
    /// Rebuilds downlink and uplink rows from the link arrays, two curves per row; pPosition is
    /// stored on every curve as SatellitePosition.
    /// </summary>
    private void SetLinks(CoverageDataManager.Core.Database.Links pLinks, float pPosition)
    {
        // Cleanup liste liens
        ClearSection(DownlinkSection);
        ClearSection(UplinkSection);

        // A direction with no links hides both its list and its background.
        NGUITools.SetActive(DownlinkSection.Section.gameObject, (pLinks.Down.Length > 0));
        NGUITools.SetActive(DownlinkSection.Background.gameObject, (pLinks.Down.Length > 0));
        NGUITools.SetActive(UplinkSection.Section.gameObject, (pLinks.Up.Length > 0));
        NGUITools.SetActive(UplinkSection.Background.gameObject, (pLinks.Up.Length > 0));

        #region Down
        // Iterate through all Downlinks
        int n = 2, depth = 0; // nth child add
        // Example: 5 downlinks give i = 2, so the loop fills rows 2 and 3 with curves 0-1 and 2-3
        // (k steps by 2); since 2*2 != 5, a further row 4 takes curve 4 alone. With 0 links
        // neither part runs.
        int i = pLinks.Down.Length / 2;
        int j = 0;
        int k = 0; // curve array index
        while (j < i)
        {
            GameObject item = Instantiate(CoverageItem) as GameObject;
            item.name = n + "-CoupleCurves";
            item.transform.parent = DownlinkSection.Section.transform; // <- Autocentre sur grille/tableau
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            CoupleCurveButton ccb = item.GetComponent<CoupleCurveButton>();
            ccb.First.Curve = pLinks.Down[k];
            ccb.First.SatelliteBtn = Button;
            ccb.First.SatellitePosition = pPosition;
            depth = ccb.First.UpdateDepth(depth);
            ccb.Second.Curve = pLinks.Down[k + 1];
            ccb.Second.SatelliteBtn = Button;
            ccb.Second.SatellitePosition = pPosition;
            depth = ccb.Second.UpdateDepth(depth);
			DownlinkSection.Contents.Add(item.transform);
            n++;
            j++;
            k += 2;
        }

        // Odd count: the last curve gets a row of its own and the unused second button is
        // destroyed, which Unity carries out at the end of the frame.
        if ((i * 2) != pLinks.Down.Length)
        {
            GameObject item = Instantiate(CoverageItem) as GameObject;
            item.name = n + "-CoupleCurves";
            item.transform.parent = DownlinkSection.Section.transform; // <- Autocentre sur grille/tableau
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            CoupleCurveButton ccb = item.GetComponent<CoupleCurveButton>();
            ccb.First.Curve = pLinks.Down[pLinks.Down.Length - 1];
            ccb.First.SatelliteBtn = Button;
            ccb.First.SatellitePosition = pPosition;
            depth = ccb.First.UpdateDepth(depth);
            // Destroy seconde ligne
            Destroy(ccb.Second.gameObject);
			DownlinkSection.Contents.Add(item.transform);
            n++;
        }
        // Depth after the last curve, or 0 with no downlinks.
        DownlinkSection.Background.depth = depth;
        #endregion

        #region Up
        // ------
        n = 2; depth = 0; // nth child add
        // Same pairing as the downlinks, with names restarting at 2 and depth at 0 for this
        // section.
        i = pLinks.Up.Length / 2;
        j = 0;
        k = 0; // curve array index
        while (j < i)
        {
            GameObject item = Instantiate(CoverageItem) as GameObject;
            item.name = n + "-CoupleCurves";
            item.transform.parent = UplinkSection.Section.transform; // <- Autocentre sur grille/tableau
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            CoupleCurveButton ccb = item.GetComponent<CoupleCurveButton>();
            ccb.First.Curve = pLinks.Up[k];
            ccb.First.SatelliteBtn = Button;
            ccb.First.SatellitePosition = pPosition;
            depth = ccb.First.UpdateDepth(depth);
            ccb.Second.Curve = pLinks.Up[k + 1];
            ccb.Second.SatelliteBtn = Button;
            ccb.Second.SatellitePosition = pPosition;
            depth = ccb.Second.UpdateDepth(depth);
			UplinkSection.Contents.Add(item.transform);
            n++;
            j++;
            k += 2;
        }

        if ((i * 2) != pLinks.Up.Length)
        {
            GameObject item = Instantiate(CoverageItem) as GameObject;
            item.name = n + "-CoupleCurves";
            item.transform.parent = UplinkSection.Section.transform; // <- Autocentre sur grille/tableau
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            CoupleCurveButton ccb = item.GetComponent<CoupleCurveButton>();
            ccb.First.Curve = pLinks.Up[pLinks.Up.Length - 1];
            ccb.First.SatelliteBtn = Button;
            ccb.First.SatellitePosition = pPosition;
            depth = ccb.First.UpdateDepth(depth);
            // Destroy seconde ligne
            Destroy(ccb.Second.gameObject);
			UplinkSection.Contents.Add(item.transform);
            n++;
        }

        UplinkSection.Background.depth = depth;
        #endregion
    }

    /// <summary>
    /// Destroys the tracked rows, empties the list, asks the section to reposition and hide, and,
    /// if the indicator is rotated away from identity, toggles its TweenRotation so it plays back
    /// the other way.
    /// </summary>
    private void ClearSection(PageSection pSection)
    {
        foreach (Transform t in pSection.Contents)
            Destroy(t.gameObject);

        pSection.Contents.Clear();
        pSection.Section.repositionNow = true;
        pSection.Section.Hide();
        if (pSection.Indicator.transform.localRotation != Quaternion.identity)
        {
            TweenRotation r = pSection.Indicator.GetComponent<TweenRotation>();
            r.Toggle();
        }
    }

    /// <summary>
    /// Empties all three sections without touching the title, the description or the open state.
    /// </summary>
    public void Clear()
    {
        ClearSection(Informations);
        ClearSection(DownlinkSection);
        ClearSection(UplinkSection);
    }

    private void Open()
    {
        // Ignores the call while an earlier tween is still running, so repeated clicks cannot
        // start overlapping slides.
        if (mTweener == null || !mTweener.enabled)
        {
            OnRevealBegin();
            // Slides to the local origin; ChangeMode runs when the tween finishes.
            mTweener = TweenPosition.Begin(gameObject, mTweenDuration, Vector3.zero);
            mTweener.onFinished = ChangeMode;
        }
    }

    private void Close()
    {
        if (mTweener == null || !mTweener.enabled)
        {
            OnHideBegin();
            // Slides to local x = 335; ChangeMode runs when the tween finishes.
            mTweener = TweenPosition.Begin(gameObject, mTweenDuration, new Vector3(335f, 0f, 0f));
            mTweener.onFinished = ChangeMode;
        }
    }

    /// <summary>
    /// IsOpened still holds the state from before the animation, so true here means a hide just
    /// finished; the scroll area is reset only then, and the flag is flipped last.
    /// </summary>
    private void ChangeMode(UITweener tween)
    {
        if (IsOpened)
        {
            OnHideComplete();
            ScrollArea.ResetPosition();
        }
        else
        {
            OnRevealComplete();
        }
        IsOpened = !IsOpened;
    }

    /// <summary>
    /// Chooses by IsOpened, which changes only after the running tween ends.
    /// </summary>
    public void RevealOrHide()
    {
        if (IsOpened)
            Close();
        else
            Open();
    }

    public void Reveal()
    {
        if (!IsOpened)
            Open();
    }

    public void Hide()
    {
        if (IsOpened)
            Close();
    }
}
