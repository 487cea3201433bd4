/*
 * Loads a sectioned text file of contour curves, places each curve's points on a unit sphere (or
 * on a flat plane in Mode2D), and builds one combined tube mesh for them on this object's
 * MeshFilter. Start reads the file and hands the text to parseFile. parseFile checks the
 * fixed-line header sections, builds a projection frame from the long_nom value and projects every
 * point onto that frame's disc. It also records where each curve segment crosses a family of
 * meridian ellipses. When HasLabel is set, createLabel and cleanMeridianIntersection choose label
 * positions from those crossings, preferring meridians whose labels do not crowd each other, and
 * parseFile spawns a text quad for each choice before calling Create to extrude the tubes. The
 * nested classes carry crossing data, label corners and ray-hit results, and the static helpers
 * take matrices apart to place labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;


public class GXTcurve:MonoBehaviour
{
    /// <summary>
    /// Orders crossings by the y of their projected point, ascending. A null sorts before any
    /// non-null, and two nulls compare equal. createLabel sorts with this comparer and then
    /// reverses, so each meridian list runs from highest y to lowest.
    /// </summary>
    public class MIDComparer:IComparer<MeridianIntersectionData>
    {
        public MIDComparer()
        {}
        
        public int Compare(MeridianIntersectionData x, MeridianIntersectionData y)
        {
            if(x == null)
            {
                if(y == null)
                {
                    return 0;
                }
                else 
                {
                    return -1;
                }
            }
            else
            {
                if(y == null)
                {
                    return 1;
                }
            }
            
            if(x.Point.y < y.Point.y)
            {
                return -1;
            }
            return x.Point.y > y.Point.y ? 1 : 0;
        }
    }
    /// <summary>
    /// Places a small label rectangle tangent to the unit sphere above a projected disc point. The
    /// constructor lifts the 2D point back onto the front hemisphere, tilts the rectangle by the
    /// point's latitude and turns it by the meridian angle. It stores the four corners already
    /// mapped through the full transform, so MeridianIntersectionData can build an overlap box from
    /// them.
    /// </summary>
    public class LabelPosition
    {
        /// <summary>
        /// Half-width and half-height of the label rectangle in sphere units. Both the corner
        /// vectors and the quad in CreateText use plus or minus these values, so a label is 0.064
        /// by 0.025.
        /// </summary>
        private static float LabelWidth = 0.032f;
        private static float LabelHeight = 0.0125f;
        
        private Vector3 mTopLeft;
        private Vector3 mTopRight;
        private Vector3 mBottomLeft;
        private Vector3 mBottomRight;
        private Vector3 mCenter;
        private Matrix4x4 mTransform;
        private GameObject mTextRender;
        public LabelPosition(Vector2 pCenter, float pAngle, Matrix4x4 pProjection)
        {
            // rho is the depth that puts the point on the unit sphere: sin(acos(r)) equals sqrt(1
            // - r²). Example: pCenter (0, 0.5) gives rho ≈ 0.866. A point with magnitude above 1
            // makes Acos return NaN.
            float rho = Mathf.Sin(Mathf.Acos(pCenter.magnitude));
            // The vector (x, rho, 0) has length sqrt(1 - y²), so alpha is the unsigned angle
            // asin(|y|) above the horizontal axis. For (0, 0.5) this is 30°, and the rotation
            // below applies the sign of y.
            float alpha = Mathf.Acos(new Vector3(pCenter.x, rho).magnitude);
            mCenter = new Vector3(pCenter.x, pCenter.y, rho);
            
            Vector3 normal = mCenter.normalized;
            // Moves the centre 0.01 outward along the sphere normal so the label sits just above
            // the surface the curves lie on.
            mCenter += normal * 0.01f;
            
            Matrix4x4 translation = Matrix4x4.TRS(mCenter, Quaternion.identity, Vector3.one);
            // Tilts about x by the latitude, negated for points above the axis, so (0, 0.5) gives
            // -30°. It then turns about y by -pAngle degrees, where pAngle is the signed meridian
            // from MeridianIntersectionData.
            Matrix4x4 rotation = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Mathf.Rad2Deg * (-Mathf.Sign(pCenter.y) * alpha), -pAngle, 0), Vector3.one);
            // Order matters here. The rectangle is rotated in its own frame first, then moved to
            // the lifted centre, then taken from the disc frame into world space by the projection
            // built in parseFile.
            mTransform = pProjection * translation *  rotation;
            
            
            // The corners start as flat offsets in the label's local plane (z = 0) and are mapped
            // through mTransform at once, so the corner properties return transformed positions,
            // not local ones.
            mTopLeft = new Vector2(LabelWidth, LabelHeight);
            mTopRight = new Vector2(-LabelWidth, LabelHeight);
            mBottomLeft = new Vector2(LabelWidth, -LabelHeight);
            mBottomRight = new Vector2(-LabelWidth, -LabelHeight);
            
            mTopLeft = mTransform.MultiplyPoint3x4(mTopLeft);
            mTopRight = mTransform.MultiplyPoint3x4(mTopRight);
            mBottomLeft = mTransform.MultiplyPoint3x4(mBottomLeft);
            mBottomRight = mTransform.MultiplyPoint3x4(mBottomRight);
        }
        
        public Vector3 TopLeft
        {
            get{
                return mTopLeft;
            }
        
        }
        
        public Vector3 TopRight
        {
            get{
                return mTopRight;
            }
        }
        
        public Vector3 BottomLeft
        {
            get{
                return mBottomLeft;
            }
        }
        
        public Vector3 BottomRight
        {
            get{
                return mBottomRight;
            }
        }
        
        /// <summary>
        /// parseFile takes this matrix apart with GetRotation and GetPosition to place the text
        /// object made by CreateText.
        /// </summary>
        public Matrix4x4 Matrix
        {
            get{
                return mTransform;
            }
        }
        
        /// <summary>
        /// Builds a quad of the label's local size using lMat, plus a child TextMesh using
        /// lTextMat. It returns the parent at the origin with identity rotation, and the caller
        /// parents and places it with Matrix. The quad is not moved through mTransform here.
        /// </summary>
        public GameObject CreateText(Font pFont, float pFontSize, Material lMat, Material lTextMat, string pText)
        {
            GameObject labelRenderer = new GameObject();
            labelRenderer.name = "Label";
            labelRenderer.transform.position = Vector3.zero;
            labelRenderer.transform.rotation = Quaternion.identity;
            
            Renderer rend = labelRenderer.AddComponent<MeshRenderer>();
            rend.sharedMaterial = lMat;
            
            Mesh quad = new Mesh();
            MeshFilter filter = labelRenderer.AddComponent<MeshFilter>();
            filter.mesh = quad;
            
            Vector3[] vertices = new Vector3[4];
            // Vertices go top-left, top-right, bottom-right, bottom-left in local xy. The UVs map
            // them to texture corners (0,1), (1,1), (1,0), (0,0), and the triangles 0-1-2 and
            // 0-2-3 share the 0-2 diagonal.
            vertices[0] = new Vector3(LabelWidth, LabelHeight, 0);
            vertices[1] = new Vector3(-LabelWidth, LabelHeight, 0);
            vertices[2] = new Vector3(-LabelWidth, -LabelHeight, 0);
            vertices[3] = new Vector3(LabelWidth, -LabelHeight, 0);

            Vector2[] uv = new Vector2[4];
            uv[0] = new Vector2(0, 1);
            uv[1] = new Vector2(1, 1);
            uv[2] = new Vector2(1, 0);
            uv[3] = new Vector2(0, 0);
            
            int[] tri = new int[6];
            tri[0] = 0;
            tri[1] = 1;
            tri[2] = 2;
            
            tri[3] = 0;
            tri[4] = 2;
            tri[5] = 3;
            
            quad.vertices = vertices;
            quad.uv = uv;
            quad.triangles = tri;
            quad.RecalculateNormals();
            
            GameObject textRender = new GameObject();
            textRender.name = "Text";
            textRender.transform.position = Vector3.zero;
            // The text object is turned 180° about y relative to the quad. The offsetZ set below
            // nudges the glyphs 0.001 along the text's z so they do not share depth with the quad.
            textRender.transform.rotation = Quaternion.Euler(0, 180, 0);
            textRender.transform.parent = labelRenderer.transform;
            
            TextMesh text = textRender.AddComponent<TextMesh>();
            text.font = pFont;
            
            text.text = pText;
            text.offsetZ = -0.001f;
            text.characterSize = pFontSize;
            
            textRender.renderer.sharedMaterial = lTextMat;
            
            // renderer.bounds is in world space, so the text is measured while the parent still
            // sits at the origin with identity rotation. The half-size shift is not redone when
            // the label is moved later.
            Bounds bounds = textRender.renderer.bounds;
            textRender.transform.localPosition = new Vector3(bounds.size.x/2, bounds.size.y/2, 0);
            
            return labelRenderer;
        }
    }
    /* INNER CLASSES */
    public class CurveIntersectionData
    {
        /// <summary>
        /// -1 means no hit yet. getIntersection replaces it with the smallest ray parameter t among
        /// the hits, and xIntersec and yIntersec hold that hit's point.
        /// </summary>
        public  float   minimumDistance;
        public float xIntersec;
        public float yIntersec;
        public int curveIndex;
        /// <summary>
        /// Set from the parity of the hit count: an odd count means the ray's origin lies inside
        /// the closed curve.
        /// </summary>
        public bool containsPick;
        
        public CurveIntersectionData()
        {
            minimumDistance = -1;
            xIntersec = 0;
            yIntersec = 0;
            curveIndex = -1;
            containsPick = false;
        }
    }
    
    /// <summary>
    /// One crossing between a curve segment and a meridian ellipse on the projection disc, together
    /// with the label that would be drawn there. The label and its box are built in the
    /// constructor, so each crossing found in parseFile creates one LabelPosition.
    /// </summary>
    public class MeridianIntersectionData
    {
        public int Meridian;
        public Vector2 Point;
        public int Curve;
        private LabelPosition mLabel;
        private Bounds mBounds;
        
        public MeridianIntersectionData(int pMeridian, Vector2 pPoint, int pIndex, Matrix4x4 pProjection)
        {
            Meridian = pMeridian;
            Point = pPoint;
            // Folds the side of the disc into the key. parseFile passes currentMeridian - 90,
            // which runs from -90 to -1. A crossing with x ≥ 0 keeps that negative value, and one
            // with x < 0 becomes positive; Mathf.Sign returns 1 for 0. Example: -60 at x = -0.3
            // becomes 60.
            Meridian *= (int)Mathf.Sign(Point.x);
            Curve = pIndex;
            
            updateBox(pProjection);
        }
        
        public LabelPosition Label
        {
            get{
                return mLabel;
            }
        }
        
        public Bounds Box
        {
            get{
                return mBounds;
            }
        }
        
        /// <summary>
        /// The box starts with zero size at Point (z = 0) and grows to contain the four transformed
        /// label corners. cleanMeridianIntersection tests these boxes against each other to find
        /// labels that would overlap.
        /// </summary>
        private void updateBox(Matrix4x4 pProjection)
        {
            mLabel = new LabelPosition(Point, Meridian, pProjection);
            mBounds = new Bounds(Point, Vector3.zero);
            mBounds.Encapsulate(mLabel.TopLeft);
            mBounds.Encapsulate(mLabel.TopRight);
            mBounds.Encapsulate(mLabel.BottomLeft);
            mBounds.Encapsulate(mLabel.BottomRight);
        }
    }
    /// <summary>
    /// Bundles a point, an index, a value and a direction flag. The default constructor gives a
    /// zero point and value and marks it as downlink.
    /// </summary>
    public class CurveData
    {
        
        public Vector3  Intersection;
        public int          Index;
        public float        Value;
        public bool IsDownlink;
        
        public CurveData()
        {
            Intersection = Vector3.zero;
            Index   = 0;
            Value   = 0;
            IsDownlink = true;
        }
        
        public CurveData(Vector3 pInter, int pIndex, float pValue, bool pIsDownlink)
        {
            Intersection = pInter;
            Index = pIndex;
            Value = pValue;
            IsDownlink = pIsDownlink;
        }
    }
    
    /* PUBLIC VARIABLES */
    private const int NB_RAY = 50;
    
    /// <summary>
    /// File name inside the data folder named by SatellitesListManager. Start reads it once.
    /// </summary>
    public string   Filename;
    
    /// <summary>
    /// When set, points go on a flat plane. The first number of each point, wrapped into (-180,
    /// 180], is divided by 180 for x, and the second is divided by 90 for y. No sphere projection
    /// and no curve closing are done in this mode.
    /// </summary>
    public bool     Mode2D;

    /// <summary>
    /// Passed to parseFile as pCreateLabel. When false, crossings are still computed, but none are
    /// selected and no text objects are made.
    /// </summary>
    public bool     HasLabel;

    public Font FontLabel;
    
    /* PRIVATE VARIABLES*/
    private IList<IList<Vector3>>   mCurves;
    /// <summary>
    /// 2D disc coordinates per curve, in the same order as mCurves. In 3D mode closeCurve may
    /// append points along the unit circle, so an entry can be longer than its mCurves entry.
    /// </summary>
    private IList<IList<Vector2>>   mCurvesProj;
    private IList<IList<Vector3>>   mSmoothCurves;
    private IList<LabelPosition>    mLabels;
    /// <summary>
    /// One gain per curve, indexed by the curve number stored in MeridianIntersectionData.Curve,
    /// and printed as the label text.
    /// </summary>
    private IList<float>            mGains;
    /// <summary>
    /// True unless the emi_rcp header value is R. It selects the unit suffix of the label text.
    /// </summary>
    private bool                    mIsDownlink;
    
    static Material lineMaterial = null;
    
    /// <summary>
    /// Unit vector toward the long_nom longitude on the equator, set in parseFile. It is the third
    /// column of projectionMatrix.
    /// </summary>
    Vector3 planeNormal;
    /// <summary>
    /// Its columns are the disc x axis, world up and planeNormal. Its inverse takes sphere points
    /// into disc coordinates, and LabelPosition uses it forward to bring labels back into world
    /// space.
    /// </summary>
    Matrix4x4 projectionMatrix;
	

    /// <summary>
    /// Runs as a coroutine but finishes in one frame, since it yields only after all the work. The
    /// lists must exist before parseFile, which appends to them. File.ReadAllText throws if the
    /// file is missing, and that stops Start before the lists are created.
    /// </summary>
    private IEnumerator Start() 
    {
        mIsDownlink = true;
        
        string path = string.Empty;
        string lCurveText = string.Empty;
        path = Path.Combine(SatellitesListManager.defaultDataPath, SatellitesListManager.dataxmlFolderName + "/" + Filename);
        lCurveText = File.ReadAllText(path);

        mCurves         = new List<IList<Vector3>>();
        mCurvesProj     = new List<IList<Vector2>>();
        mSmoothCurves   = new List<IList<Vector3>>();
        mLabels         = new List<LabelPosition>();
        mGains          = new List<float>();
        
        parseFile(lCurveText, HasLabel);
        yield break;
    }
    
    /// <summary>
    /// Reads the text strictly by line position. Each section header and key must sit on its
    /// expected line, skipped lines are not checked, and reading past the end throws. At the first
    /// mismatch it logs and returns false, keeping any curves already added. On success it also
    /// selects labels, spawns them and builds the mesh.
    /// </summary>
    private bool parseFile(string pContent, bool pCreateLabel)
    {
        string[] lSep = new string[]{"\n", "\r\n"};
        char[] lEq = new char[]{'='};
        char[] lEndstatement = new char[]{';'};
        // Splitting on both separators handles Unix and Windows line endings. Empty entries are
        // kept, so blank lines still take up positions, and only the curve loop skips them.
        string[] lLines = pContent.Split(lSep, StringSplitOptions.None);
        string[] lSubLines;
        int lLinesIndex = 0;
        
        string lLog = "[GXT Reader] Reading GXT file " + Filename;
        if(Mode2D) lLog += " in 2D MODE";
        
        // Each check reads and advances the index in one step. After a failed check the index is
        // one past the failing line, which is why the error branch steps back to log it.
        if(lLines[lLinesIndex++].Equals("[FormatInfo]"))
        {
            if(lLines[lLinesIndex++] != "format_ver=1") 
            {
                Debug.LogError("[GXT Reader] Wrong format number -- 1 expected ");
                return false;
            }
            
            lLinesIndex++;//creator
        }
        else
        {
            Debug.LogError("[GXT Reader] Wrong format -- [FormatInfo] part expected insteadof : " + lLines[--lLinesIndex]);
            return false;
        }
        
        string lSatName;
        float lSatLongitude = 0.0f;
        
        // [GeoMain] layout: the header, one ignored line, sat_name (checked by key only), the
        // required long_nom, then two ignored lines. The sat_name line is consumed even when its
        // key differs.
        if(lLines[lLinesIndex++] == "[GeoMain]")
        {
            lLinesIndex++;
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "sat_name") 
            {
                lSatName = lSubLines[1];
            }
            
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "long_nom") 
            {
                // long_nom is read with the invariant culture, so a decimal point is expected
                // whatever the machine's locale.
                lSatLongitude = float.Parse(lSubLines[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                Debug.Log("long_nom : " + lSatLongitude);
            }
            else
            {
                Debug.LogError("[GXT Reader] Wrong format -- [GeoMain]/long_nom subpart expected ");
                return false;
            }
            
            lLinesIndex++;//share info
            lLinesIndex++;//pola std
        }
        else
        {
            Debug.LogError("[GXT Reader] Wrong format -- [GeoMain] part expected ");
            return false;
        }
        
        //[COHeader]
        int lNumberOfBores = 0;
        int lNumberOfCurves = 0;
        if(lLines[lLinesIndex++] == "[COHeader]")
        {
            //emi_rcp uplink R : receiver station   
            //emi_rcp downlink T : transmitter station
            lLinesIndex++;
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] != "emi_rcp")
            {
                Debug.LogError("[GXT Reader] Wrong format -- [COHeader]/emi_rcp subpart expected : " + lSubLines[0]);
                return false;
            }
            // Any emi_rcp value other than R leaves mIsDownlink true.
            if(lSubLines[1] == "R")
            {
                mIsDownlink = false;
            }
            
            lLinesIndex++;//rep
            
            lLinesIndex++;//env_type
            
            // n_bore and n_cont are read with int.Parse, which throws on non-numeric text instead
            // of returning false.
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "n_bore") 
            {
                lNumberOfBores = int.Parse(lSubLines[1]);
            }
            else
            {
                Debug.LogError("[GXT Reader] Wrong format -- [COHeader]/n_bore subpart expected ");
                return false;
            }
            
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "n_cont") 
            {
                lNumberOfCurves = int.Parse(lSubLines[1]);
            }
            else
            {
                Debug.LogError("[GXT Reader] Wrong format -- [COHeader]/n_cont subpart expected ");
                return false;
            }
            
            lLinesIndex++; //moy_chp
        }
        else
        {
            Debug.LogError("[GXT Reader] Wrong format -- [COHeader] part expected ");
            return false;
        }
        
        //[BOi]
        for(int i1 = 0; i1 < lNumberOfBores; ++i1)
        {
            // Bore sections must be numbered from 1 in order. Each is a header followed by two
            // lines that are skipped.
            if(lLines[lLinesIndex++] != "[B" + (i1 + 1) +"]")
            {
                Debug.LogError("[GXT Reader] Wrong format -- [B" + (i1 + 1) + "] part expected ");
                return false;
            }
            lLinesIndex++;//longi
            lLinesIndex++;//lati
        }
        
        //*********************************************************************
        float x, y, z;
        // The plane normal for a longitude L is (cos L, 0, sin L). Example: L = 90 gives (0, 0,
        // 1), and cross(up, normal) is then (1, 0, 0), so projectionMatrix becomes the identity.
        convertLatLongHeightToXYZ(0.0f, Mathf.Deg2Rad * lSatLongitude, 0.0f, out x, out y, out z);
        planeNormal = new Vector3(x, y, z);
        planeNormal.Normalize();
        Vector3 projectionYVector = Vector3.up;
        // planeNormal has y = 0, so up is perpendicular to it and the cross product is already
        // unit length. The three columns form an orthonormal frame, and the inverse used later is
        // a pure rotation.
        Vector3 projectionXVector = Vector3.Cross(projectionYVector, planeNormal);
        projectionXVector.Normalize();
      
        // Entries are indexed [row, column]. Column 0 is the disc x axis, column 1 is up, column 2
        // is the normal, and column 3 is a zero translation.
        projectionMatrix = new Matrix4x4();
        projectionMatrix[0, 0] = projectionXVector.x;
        projectionMatrix[0, 1] = projectionYVector.x;
        projectionMatrix[0, 2] = planeNormal.x;
        projectionMatrix[0, 3] = 0;
        projectionMatrix[1, 0] = projectionXVector.y;
        projectionMatrix[1, 1] = projectionYVector.y;
        projectionMatrix[1, 2] = planeNormal.y;
        projectionMatrix[1, 3] = 0;
        projectionMatrix[2, 0] = projectionXVector.z;
        projectionMatrix[2, 1] = projectionYVector.z;
        projectionMatrix[2, 2] = planeNormal.z;
        projectionMatrix[2, 3] = 0;
        projectionMatrix[3, 0] = 0;
        projectionMatrix[3, 1] = 0;
        projectionMatrix[3, 2] = 0;
        projectionMatrix[3, 3] = 1;
        //*********************************************************************
        Dictionary<int, List<MeridianIntersectionData>> lIntersectionsCurve = new Dictionary<int, List<MeridianIntersectionData>>();
        Dictionary<int, List<MeridianIntersectionData>> lIntersectionsMeridian = new Dictionary<int, List<MeridianIntersectionData>>();
        
        //[C1]
        for(int k = 0; k < lNumberOfCurves; ++k)
        {
            List<Vector3> lLineVec = new List<Vector3>();
            List<Vector2> lLineVecProj = new List<Vector2>();
            // Blank lines between curve sections are skipped only here. A non-empty unexpected
            // line fails the header check below.
            for(; string.IsNullOrEmpty(lLines[lLinesIndex]); lLinesIndex++); 
            if(lLines[lLinesIndex++] != "[C" + (k + 1) +"]")
            {
                Debug.LogError("[GXT Reader] Wrong format -- [C" + (k + 1) + "] part expected ");
                return false;
            }
            
            float lLossGain = 0.0f;
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "gain")
            {
                lLossGain = float.Parse(lSubLines[1], NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            else
            {
                Debug.LogError("[GXT Reader] Wrong format -- [C" + (k + 1) + "]/gain subpart expected ");
                return false;
            }
            
            mGains.Add(lLossGain);
            
            int lNumberPoints = 0;
            lSubLines = lLines[lLinesIndex++].Split(lEq);
            if(lSubLines[0] == "n_point")
            {
                lNumberPoints = int.Parse(lSubLines[1]);
            }
            else
            {
                Debug.LogError("[GXT Reader] Wrong format -- [C" + (k + 1) + "]/n_point subpart expected ");
                return false;
            }
            
            // Parsing accepts a curve with one point, but Create reads lCurve[1], so a one-point
            // curve makes Create throw.
            if(lNumberPoints <= 0)
            {
                Debug.LogError("[GXT Reader] Wrong format -- wrong [C" + (k + 1) + "]/n_point value");
                return false;
            }
            
            Vector2 first = Vector2.zero;
            Vector2 last = Vector2.zero;
            for(int pointId = 0; pointId < lNumberPoints; ++pointId)
            {
                //pi = lat,long;
                lSubLines = lLines[lLinesIndex++].Split(lEq);
                if(lSubLines[0] != ("p" + (pointId + 1)))
                {
                    Debug.LogError("[GXT Reader] Wrong format -- [C" + (pointId + 1) + "]/gain subpart expected ");
                    return false;
                }
                // Each point value is two numbers separated by ';', read with the invariant
                // culture. Text after a second ';' is ignored.
                lSubLines = lSubLines[1].Split(lEndstatement);
                float lat = float.Parse(lSubLines[0], NumberStyles.Float, CultureInfo.InvariantCulture);
                float lon = float.Parse(lSubLines[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                
                float X = 0.0f, Y = 0.0f, Z = 0.0f;
                
                
                
                if(Mode2D) 
                { 
                    // Values above 180 wrap to negative: 270 becomes -90 and maps to x = -0.5.
                    if(lat > 180) lat -= 360;
                    X = lat / 180.0f;
                    Y = lon / 90.0f;
                    lLineVec.Add(new Vector3(X, Y, Z));              
                    lLineVecProj.Add(new Vector2(X, Y));
                } 
                else
                {
                    // The second parsed number goes into the latitude parameter and the first into
                    // the longitude parameter.
                    convertLatLongHeightToXYZ(Mathf.Deg2Rad * lon, Mathf.Deg2Rad * lat, 0.0f, out X, out Y, out Z);
                    Vector3 lOrigin = new Vector3(X, Y, Z);
                    lLineVec.Add(lOrigin);
                
                    // Multiplying by the inverse frame gives the point's coordinates along disc x,
                    // up and planeNormal. Dropping z gives an orthographic view along planeNormal,
                    // so points on both hemispheres land inside the unit disc.
                    Vector3 projectedPoint = projectionMatrix.inverse.MultiplyPoint(lOrigin);
                    Vector2 p = new Vector2(projectedPoint.x, projectedPoint.y);
                    
                    // first and last stay zero in Mode2D, so the closing test below does nothing
                    // there.
                    if(pointId == 0)
                        first = p;
                    if(pointId == lNumberPoints - 1)
                        last = p;
                    
                    lLineVecProj.Add(p);
                }
            }
            // If the projected ends are more than 0.001 apart, closeCurve appends an arc so the
            // projected curve closes. This changes only mCurvesProj, not mCurves.
            if((last - first).sqrMagnitude > 1e-6)
            {
                closeCurve(lLineVecProj, first, last);
            }
                
            
            
            mCurves.Add(lLineVec);
            mCurvesProj.Add(lLineVecProj);
            
            // Only the original segments, d1 up to lNumberPoints - 2, are searched; points
            // appended by closeCurve are not tested for crossings.
            for(int d1 = 0; d1 < lNumberPoints - 1; ++d1)
            {               
                //Parcourt tous les meridiens et cherche les intersections
                for(int currentMeridian = 0; currentMeridian < 90; ++currentMeridian)
                {
                    Vector2 resultInf, resultSup;
                    
                    if(intersectMeridian(lLineVecProj[d1], lLineVecProj[d1 + 1], Mathf.Deg2Rad * currentMeridian, out resultInf, out resultSup))
                    {
                        //Vérifie sur quelle moitié de courbe l'intersection a eu lieu
                        Vector2 curveV = lLineVecProj[d1 + 1] - lLineVecProj[d1];
                        // intersectMeridian returns points on the infinite line through the
                        // segment. A root lies on the segment when the direction to it matches the
                        // segment's direction and it is no farther away than the segment end. The
                        // upper root is tried first, so at most one crossing is kept per segment
                        // and meridian. A root exactly at a shared vertex is accepted by the
                        // segment that ends there, since the start case gives a zero vector.
                        Vector2 intersecV = resultSup - lLineVecProj[d1];
                        float curveSquaredNorm = curveV.sqrMagnitude;
                        float intersecSquaredNorm = intersecV.sqrMagnitude;
                        
                        curveV.Normalize();
                        intersecV.Normalize();
                        
                        MeridianIntersectionData data = null;
                        if(Mathf.Approximately(Vector2.Dot(curveV, intersecV), 1) && curveSquaredNorm >= intersecSquaredNorm)
                        {
                            data = new MeridianIntersectionData(currentMeridian - 90, resultSup, k, projectionMatrix);
                        }
                        else
                        {
                            intersecV = resultInf - lLineVecProj[d1];
                            intersecSquaredNorm = intersecV.sqrMagnitude;
                            intersecV.Normalize();
                            if(Mathf.Approximately(Vector2.Dot(curveV, intersecV), 1) && curveSquaredNorm >= intersecSquaredNorm)
                            {
                                data = new MeridianIntersectionData(currentMeridian - 90, resultInf, k, projectionMatrix);
                            }
                        }
                        
                        if(data != null)
                        {
                            // Per meridian, only one crossing per curve survives: the one with the
                            // smaller |y|, closer to the horizontal axis. A later, closer crossing
                            // replaces the stored one in the meridian list and is also appended to
                            // the curve's list.
                            if(lIntersectionsMeridian.ContainsKey(data.Meridian))
                            {
                                bool lAdd = true;
                                for(int meridianData = 0, count = lIntersectionsMeridian[data.Meridian].Count; meridianData < count; meridianData++)
                                {
                                    if(lIntersectionsMeridian[data.Meridian][meridianData].Curve == data.Curve)
                                    {
                                        if(Mathf.Abs(data.Point.y) < Mathf.Abs(lIntersectionsMeridian[data.Meridian][meridianData].Point.y))
                                        {
                                            lIntersectionsMeridian[data.Meridian].RemoveAt(meridianData);
                                        }
                                        else
                                        {
                                            lAdd = false;
                                        }
                                        break;
                                    }
                                }
                                
                                if(lAdd)
                                {  
                                    lIntersectionsMeridian[data.Meridian].Add(data);
                                    
                                    if(lIntersectionsCurve.ContainsKey(k))
                                    {
                                        lIntersectionsCurve[k].Add(data);
                                    }
                                    else
                                    {
                                        List<MeridianIntersectionData> lCurveData = new List<MeridianIntersectionData>();
                                        lCurveData.Add(data);
                                        lIntersectionsCurve.Add(k, lCurveData);
                                    }
                                }
                            }
                            else
                            {
                                
                                List<MeridianIntersectionData> lMeridianData = new List<MeridianIntersectionData>();
                                lMeridianData.Add(data);
                                lIntersectionsMeridian.Add(data.Meridian, lMeridianData);
                                
                                if(lIntersectionsCurve.ContainsKey(k))
                                {
                                    lIntersectionsCurve[k].Add(data);
                                }
                                else
                                {
                                    List<MeridianIntersectionData> lCurveData = new List<MeridianIntersectionData>();
                                    lCurveData.Add(data);
                                    lIntersectionsCurve.Add(k, lCurveData);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        List<MeridianIntersectionData> lSelectedIntersection = new List<MeridianIntersectionData>();
        
        // Without labels, the selection list stays empty and the loop below creates nothing.
        if(pCreateLabel)
        {
            createLabel(lIntersectionsCurve, lIntersectionsMeridian, lSelectedIntersection);
        }
        
        foreach(MeridianIntersectionData lData in lSelectedIntersection)
        {
            // The label text is the curve's gain followed by dBW for downlink or dB/K otherwise.
            // The number uses default float formatting.
            string lLabel = mGains[lData.Curve] + (mIsDownlink ? " dBW" : " dB/K");
            // Uses font size 0.004 and materials 1 and 2 of this object's renderer, which
            // therefore needs at least three materials. The tube geometry from Create sits in
            // submesh 0.
            GameObject text = lData.Label.CreateText(FontLabel, 0.004f, renderer.sharedMaterials[1], renderer.sharedMaterials[2], lLabel);
            // The object is parented before its local rotation and position are set, so the label
            // matrix is applied relative to this object's transform.
            text.transform.parent = transform;
            // Visibility follows the manager's label setting at load time.
            NGUITools.SetActive(text, CurvesManager.Instance.IsDisplayingLabels);
            Matrix4x4 trans = lData.Label.Matrix;
            text.transform.localRotation = GetRotation(trans);
            text.transform.localPosition = GetPosition(trans);
            text.transform.localScale = Vector3.one;
        }
        
        Create();
        
        return true;
    }
    
    /// <summary>
    /// Sorts every meridian list from highest to lowest y, then calls cleanMeridianIntersection
    /// until pCurveIntersection is empty, meaning every curve has been given a label or dropped. It
    /// then stores the labels of the chosen crossings in mLabels.
    /// </summary>
    private void createLabel(Dictionary<int, List<MeridianIntersectionData>> pCurveIntersection, Dictionary<int, List<MeridianIntersectionData>> pMeridianIntersection, List<MeridianIntersectionData> pSelectedIntersection)
    {
        MIDComparer c = new MIDComparer();
        
        foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pMeridianIntersection)
        {
            pair.Value.Sort(c);
            pair.Value.Reverse();
        }
        
        int limit = 0;
        while(pCurveIntersection.Count != 0)
        {
            cleanMeridianIntersection(pCurveIntersection, pMeridianIntersection, pSelectedIntersection);
            string remains = string.Empty;
            foreach(int i in pCurveIntersection.Keys)
            {
                remains += i + " ";
            }
            limit++;
        }
        
        foreach(MeridianIntersectionData data in pSelectedIntersection)
        {
            mLabels.Add(data.Label);
        }
    }
    
    /// <summary>
    /// Performs one round of label selection. Curves with a single remaining candidate are chosen
    /// first. Next, each meridian is scored by walking its y-sorted list, and the best meridian's
    /// chain of non-overlapping crossings is chosen. That meridian, the chosen curves and any curve
    /// left without candidates are then removed from both dictionaries.
    /// </summary>
    private void cleanMeridianIntersection(Dictionary<int, List<MeridianIntersectionData>> pCurveIntersection, Dictionary<int, List<MeridianIntersectionData>> pMeridianIntersection, List<MeridianIntersectionData> pSelectedIntersection)
    {
         //Clean intersection if a curve is alone
        for(int i1 = 0; i1 < mCurves.Count; ++i1)
        {
            //Existe un candidat unique pour la courbe
            if(pCurveIntersection.ContainsKey(i1) && pCurveIntersection[i1].Count == 1)
            {
                // The crossing is taken and removed from its meridian list, and the meridian key
                // is dropped if that list empties. Only then is the curve key itself removed.
                pSelectedIntersection.Add(pCurveIntersection[i1][0]);
                pMeridianIntersection[pCurveIntersection[i1][0].Meridian].Remove(pCurveIntersection[i1][0]);
                if(pMeridianIntersection[pCurveIntersection[i1][0].Meridian].Count == 0)
                {
                    pMeridianIntersection.Remove(pCurveIntersection[i1][0].Meridian);
                }
                pCurveIntersection.Remove(i1);
            }
        }
        //Selectionne le meilleur meridien
        int lNextMeridian = int.MinValue;
        int lBestLength = int.MinValue;
        int lBestVaMeridianMid = int.MinValue;
        
        List<int> lSubsetMeridians = new List<int>();
        
        foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pMeridianIntersection)
        {
            int lLongestSubsetLength = 0;
            int lCurrentSubsetLength = 0;
            int lVaMeridianMid = 0;
            int lVaMeridianEnd = 0;
            int lCurrentMeridianId = 0;
            
            List<int> subSetMeridian = new List<int>();
            subSetMeridian.Add(0);
            // Greedy walk: lCurrentMeridianId is the last kept entry. A following entry whose box
            // overlaps it is skipped, and the anchor stays. An entry that does not overlap becomes
            // the new anchor and is added to subSetMeridian, which always starts with entry 0.
            for(int i1 = 0, count = pair.Value.Count - 1; i1 < count; i1++)
            {
                Bounds b1 = pair.Value[lCurrentMeridianId].Box;
                
                if(b1.Intersects(pair.Value[i1+1].Box))
                {
                    // An overlap ends the current run of kept entries, and the longest run ended
                    // this way becomes the score. A run still open at the end counts only when no
                    // overlap happened at all; the score is then the whole list size.
                    lLongestSubsetLength = Mathf.Max(lCurrentSubsetLength, lLongestSubsetLength);
                    if(lCurrentSubsetLength > lLongestSubsetLength)
                    {
                        lLongestSubsetLength = lCurrentSubsetLength;
                        lVaMeridianMid = lVaMeridianEnd;
                    }
                    lCurrentSubsetLength = 0;
                    lVaMeridianEnd = i1 + 1;
                }
                else
                {
                    lCurrentMeridianId = i1+1;
                    subSetMeridian.Add(lCurrentMeridianId);
                    lCurrentSubsetLength++;
                }
            }
            // Example: entries A, B, C, where B overlaps A and C is clear of A. At i1 = 0 there is
            // an overlap, so the score is 0. At i1 = 1, C is kept and the run is 1. That is not
            // Count - 1 = 2, so the score stays 0 even though two crossings would be chosen. With
            // no overlap among 4 entries, the run reaches 3 and the score becomes 4.
            if(lCurrentSubsetLength == pair.Value.Count - 1)
            {
                lLongestSubsetLength = pair.Value.Count;
            }
            
            // The comparison is strict, so on equal scores the meridian enumerated first wins.
            // lBestLength starts at int.MinValue, so the first meridian with entries is always
            // taken, and the block below runs whenever pMeridianIntersection is not empty.
            if(lBestLength < lLongestSubsetLength)
            {
                lNextMeridian = pair.Key;
                lBestLength = lLongestSubsetLength;
                lBestVaMeridianMid = lVaMeridianMid;
                lSubsetMeridians = subSetMeridian;
            }
        }
        
        if(lBestVaMeridianMid != int.MinValue)
        {
            List<int> lCurvesToRemove = new List<int>();
            List<int> lMeridiansToRemove = new List<int>();
            
            // Every kept entry of the chosen meridian is selected, and its curve is queued for
            // removal because it now has a label.
            foreach(int meri in lSubsetMeridians)
            {
                MeridianIntersectionData bestMeridianData = pMeridianIntersection[lNextMeridian][meri];
                pSelectedIntersection.Add(bestMeridianData);
                lCurvesToRemove.Add(bestMeridianData.Curve);
        
            }
            
            //Remove intersection for this meridian
            pMeridianIntersection.Remove(lNextMeridian);
            
            //Remove the curve intersection
            foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pCurveIntersection)
            {
                // Drops the chosen meridian from the remaining curves' candidates. Curves left
                // with no candidates are queued as well, since no label can be placed for them.
                pair.Value.RemoveAll(delegate(MeridianIntersectionData data) 
                {
                    return data.Meridian == lNextMeridian;
                });
            }
            
            foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pCurveIntersection)
            {
                if(pair.Value.Count == 0)
                {
                    lCurvesToRemove.Add(pair.Key);
                }
            }
            
            //Remove the curve intersection
            foreach(int lCurveIndex in lCurvesToRemove)
            {
                pCurveIntersection.Remove(lCurveIndex);
            
                foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pMeridianIntersection)
                {
                    pair.Value.RemoveAll(delegate(MeridianIntersectionData data) 
                    {
                        return data.Curve == lCurveIndex;
                    });
                }
            }
            
            //Remove empty meridian intersection
            foreach(KeyValuePair<int, List<MeridianIntersectionData>> pair in pMeridianIntersection)
            {
                if(pair.Value.Count == 0)
                {
                    lMeridiansToRemove.Add(pair.Key);
                }
            }
            
            foreach(int lMerid in lMeridiansToRemove)
            {
                pMeridianIntersection.Remove(lMerid);
            }
        }
    }
    
    /// <summary>
    /// Builds cubic Bézier control points through every point of pCurve and samples each span 20
    /// times into a new list appended to mSmoothCurves. Controls come in groups of four, [p(i-1),
    /// out-control, in-control, p(i)], so n points give n - 1 spans.
    /// </summary>
    private void smoothCurve(IList<Vector3> pCurve, float pPercent)
    {
        List<Vector3> lControls = new List<Vector3>();
        // The start point is doubled, so the first span's first control is the point itself. The
        // end point is doubled the same way below.
        lControls.Add(pCurve[0]);
        lControls.Add(pCurve[0]);
        for(int i = 1, lCount = pCurve.Count - 1; i < lCount; i++)
        {
            Vector3 v1 = pCurve[i-1] - pCurve[i];
            Vector3 v2 = pCurve[i+1] - pCurve[i];
            Vector3 v3 = Vector3.Cross(v1, v2);//si v3 = 0, les points son confondus
            // A near-zero cross product means the neighbours are in line with the point. The
            // neighbours themselves are then used as controls, which puts those controls on that
            // line.
            if(Mathf.Approximately(v3.sqrMagnitude, 0))
            {
                lControls.Add(pCurve[i-1]);
                lControls.Add(pCurve[i]);
                lControls.Add(pCurve[i]);
                lControls.Add(pCurve[i+1]);
            }
            else
            {
                // v4 bisects the angle at the point. Turning it -90° about the plane normal v3
                // gives a tangent direction v5 in the plane of the three points.
                Vector3 v4 = v1.normalized + v2.normalized;
                
                
                Vector3 v5 = Quaternion.AngleAxis(-90, v3) * v4;
                v5.Normalize();
                
                // Each control sits pPercent × 1.333 × the length of the neighbouring segment on
                // its side away from the point. Example: pPercent 0.25 and a segment of 0.3 place
                // the control about 0.1 from the point.
                float controlLengthStart = pPercent * 1.333f * v1.magnitude;
                float controlLengthEnd = pPercent * 1.333f * v2.magnitude;
                Vector3 control1 = pCurve[i] + v5 * controlLengthStart;
                Vector3 control2 = pCurve[i] - v5 * controlLengthEnd;
                
                lControls.Add(control1);
                lControls.Add(pCurve[i]);
                lControls.Add(pCurve[i]);
                lControls.Add(control2);
            }
        }
        lControls.Add(pCurve[pCurve.Count - 1]);
        lControls.Add(pCurve[pCurve.Count - 1]);
        
        List<Vector3> lSmoothCurve = new List<Vector3>();
        int numberOfPoints = 20;
        // Each span is sampled at t = 0, 0.05, …, 0.95, leaving out t = 1. The next span's t = 0
        // supplies that point, but the final end point itself gets no sample.
        for(int i = 0, lCount = lControls.Count; i < lCount; i+= 4)
        {
            for(int t = 0; t < numberOfPoints; ++t)
            {
                float tValue = (float)t / numberOfPoints;
                lSmoothCurve.Add(Bezier4v(lControls[i], lControls[i + 1], lControls[i + 2], lControls[i + 3], tValue));
            }
        }
        mSmoothCurves.Add(lSmoothCurve);
    }
    
    /// <summary>
    /// Appends points so the projected curve returns from last to first around the unit circle. In
    /// order it adds the normalised last point, points every 2° along the shorter arc, the
    /// normalised first point, then first itself. The normalised copies are added only when a
    /// point's magnitude is not exactly 1.
    /// </summary>
    private void closeCurve(IList<Vector2> pLine, Vector2 first, Vector2 last)
    {
        float step = Mathf.Deg2Rad * 2; //2°
        float firstAngle = getAngle(first);
        float lastAngle = getAngle(last);
        
        Vector2 normFirst = new Vector2(first.x, first.y);
        Vector2 normLast = new Vector2(last.x, last.y);
        
        if(first.magnitude != 1)
        {
            normFirst.Normalize();
        }
        
        if(last.magnitude != 1)
        {
            normLast.Normalize();
            pLine.Add(normLast);
        }
        
        // The difference is folded to at most π so the shorter arc is used. Example: angles of
        // 350° and 10° give 20°, not 340°.
        float AngleVectors = Mathf.Abs(firstAngle - lastAngle);
        if(AngleVectors > Mathf.PI) AngleVectors = Mathf.Abs(2 * Mathf.PI - AngleVectors);
        
        float sign = 1;
        // The sign of the 2D cross product last × first picks the turning direction. Positive
        // means first lies counter-clockwise from last, so the angle grows. Example: last at 0°
        // and first at 10° give sin 10° > 0.
        float determinant = last.x * first.y - first.x * last.y;
        if(determinant < 0)
        {
            sign = - 1;
        }
        
        float workingAngle = lastAngle;
        float addAngle = sign * step;
        // Steps are added while the covered angle stays below the gap, and the working angle is
        // kept in [0, 2π]. Example: last at 0° and first at 9° add points at 2°, 4°, 6° and 8°.
        for(float angle = step ; angle < Mathf.Abs(AngleVectors); angle += step)
        {
            workingAngle += addAngle;
            
            if(workingAngle > 2 * Mathf.PI) 
            {
                workingAngle -= 2 * Mathf.PI;
            }
            if(workingAngle < 0) 
            {
                workingAngle += 2 * Mathf.PI;
            }
            pLine.Add(new Vector2(Mathf.Cos(workingAngle), Mathf.Sin(workingAngle)));
        }
        
        if(first.magnitude != 1)
        {
            pLine.Add(normFirst);
        }
        
        pLine.Add(first);
    }
    
    /// <summary>
    /// Returns the angle of pt from the positive x axis in [0, 2π). Example: (0, -1) gives -π/2
    /// from Atan2, which becomes 3π/2.
    /// </summary>
    private float getAngle(Vector2 pt)
    {
        float angle = Mathf.Atan2(pt.y, pt.x);
        
        if(angle < 0) angle += 2 * Mathf.PI;
        if(angle > 2 * Mathf.PI) angle -= 2 * Mathf.PI;
        
        return angle;
    }
    
    /// <summary>
    /// Casts a ray from pick along ray against each segment of the polyline, solving lastPoint +
    /// s·segment = pick + t·ray. A hit needs s in [0, 1] and t ≥ 0, and the nearest hit by t is
    /// kept. An odd hit count marks pick as inside, which assumes a closed polyline. t is measured
    /// in multiples of ray's length, since ray is not normalised.
    /// </summary>
    private CurveIntersectionData getIntersection(int curveIndex, IList<Vector2> curve, Vector2 pick, Vector2 ray)
    {
        CurveIntersectionData data = new CurveIntersectionData();
        data.curveIndex = curveIndex;
        int containCounter = 0;
        Vector2 lastPoint=curve[0];
        float x = 0;float y = 0;
        float s, t = 0;
        for(int i=1;i<curve.Count;i++)
        {
            Vector2 point = curve[i];
            
            bool isIntersect = false;
            
            float segmentXDiff = point.x-lastPoint.x;
            float segmentYDiff = point.y-lastPoint.y;
            
            //Here we test if they aren't parallel
            if(segmentYDiff/segmentXDiff != ray.y/ray.x)
            {
                float determinant = segmentXDiff * ray.y - segmentYDiff * ray.x;
                if (determinant!=0)
                {
                    // Matrix inverse
                    float p0_x = lastPoint.x - pick.x;
                    float p0_y = lastPoint.y - pick.y;
                
                    s = (p0_y*ray.x - p0_x*ray.y) / determinant;
                    t = (p0_y*segmentXDiff - p0_x*segmentYDiff) / determinant;
            
                    if(t>=0 && s>=0&&s<=1)
                    {
                        isIntersect=true;
                        containCounter++;
                        x = lastPoint.x + (s * segmentXDiff);
                        y = lastPoint.y + (s * segmentYDiff);
                    }
                }
            }
            
            // t carries over from an earlier segment when this one is skipped, but it is used only
            // when isIntersect was set for this segment.
            float dist = t;
            if(isIntersect)
            {
                if(data.minimumDistance<0 || dist < data.minimumDistance)
                {
                    data.minimumDistance = dist;
                    data.xIntersec = x;
                    data.yIntersec = y;
                }
            }
            
            lastPoint = point;
        }
        data.containsPick = (containCounter%2==1);
        return data;
    }
    /// <summary>
    /// Walks the stored curves when they exist. Unity calls OnEnable before Start, so on the first
    /// enable mCurves is still null and this returns at once.
    /// </summary>
    public void ShowCurve()
    {
        if(mCurves != null)
        {
            foreach(List<Vector3> lLine in mCurves)
            {
            }
            foreach(List<Vector2> lLine in mCurvesProj)
            {
                List<Vector3> lLineVec = new List<Vector3>();
                foreach(Vector2 lPoint in lLine)
                {
                    lLineVec.Add(lPoint);
                }
            }
        }
    }
    
    /// <summary>
    /// Has the same null guard as ShowCurve, for a disable that comes before Start has loaded the
    /// curves.
    /// </summary>
    public void HideCurve()
    {
        if(mCurves != null)
        {
            foreach(List<Vector3> lLine in mCurves)
            {
            }
        }
    }
    
    /// <summary>
    /// Maps angles in radians to a point on the unit sphere with y as the polar axis: (cos lat cos
    /// lon, sin lat, cos lat sin lon). height is not used. Example: lat 0 and lon π/2 give (0, 0,
    /// 1).
    /// </summary>
    private void convertLatLongHeightToXYZ(float latitude, float longitude, float height, 
                                            out float X, out float Y, out float Z)
    {
        float rlat = Mathf.Sin(latitude);
        float rlon = Mathf.Cos(latitude);
        X = rlon * Mathf.Cos(longitude);
        Y = rlat;
        Z = rlon * Mathf.Sin(longitude);                                
    }
    
    /// <summary>
    /// Treats Z as the polar axis. p is the distance from the Z axis, latitude is atan(Z/p),
    /// longitude is atan2(Y, X), and height is the distance from a sphere of radius a = 1.
    /// </summary>
    private void convertXYZToLatLongHeight(float X, float Y, float Z, out float latitude, out float longitude, out float height)
    {
        float p = Mathf.Sqrt(X * X + Y * Y);
        float theta = Mathf.Atan2(Z, p);
        
        latitude = Mathf.Atan(Z/p);
        longitude = Mathf.Atan2(Y, X);
        
        const float a = 1.0f;
        height = p/Mathf.Cos(latitude) - a;
    }

    //a * x^2 + b * x + c = 0
    private bool solveEquation(float a, float b, float c, out float s1, out float s2)
    {
        // Finds the real roots of a·x² + b·x + c = 0 by the quadratic formula; with a > 0, s1 ≤
        // s2. Example: a = 1, b = 0, c = -0.75 gives ±0.866. With no real root it returns false
        // and sets both outputs to zero.
        float delta = b*b - 4*a*c;
        
        if(delta < 0)
        {
            s1 = 0;
            s2 = 0;
            return false;
        }
        
        s1 = (-b - Mathf.Sqrt(delta)) / (2*a);
        s2 = (-b + Mathf.Sqrt(delta)) / (2*a);
        
        return true;
    }

    /// <summary>
    /// Intersects the line through the two points with the ellipse x²/cos²(m) + y² = 1. It
    /// substitutes x = (y - f)/d for the line y = d·x + f, solves for y, then recovers x from y.
    /// Inf holds the lower y root and Sup the upper one. Example: m = 60° (cos 0.5) and a vertical
    /// line at x = 0.25 give y² = 1 - 0.0625/0.25 = 0.75, so y = ±0.866.
    /// </summary>
    private bool intersectMeridian(Vector2 pPointCurve1, Vector2 pPointCurve2, float pMeridian, out Vector2 pResultInf, out Vector2 pResultSup)
    {
        //equation => (x - f)²/d² - cos(pMeridian)*(y²/d²) = 1
        
        float c2 = 1;
        float c1 = 1;
        float c0 = 0;
        float d = 0;
        float f = 0;
        
        bool isYEquars0 = false;
        
        float cosMeridian = Mathf.Cos(pMeridian);
        
        // Equal x values mean a vertical line with no slope. x is fixed, and the ellipse equation
        // becomes y² + x²/cos²(m) - 1 = 0.
        if(pPointCurve1.x == pPointCurve2.x) // case => d = + inf
        {
            c2 = 1;
            c1 = 0;
            c0 = -1 + (pPointCurve1.x*pPointCurve1.x)/(cosMeridian*cosMeridian);
            isYEquars0 = true;
        }
        else
        {
            d = (pPointCurve2.y - pPointCurve1.y) / (pPointCurve2.x - pPointCurve1.x);
            f = - d * pPointCurve1.x + pPointCurve1.y;
            
            // For any finite non-zero slope, c2 is 1 plus a positive term, so the 2a divisor in
            // solveEquation is not zero.
            c2 = 1 + 1/(cosMeridian * cosMeridian * d * d);
            c1 = -2*f/(cosMeridian * cosMeridian * d * d);
            c0 = f * f / (cosMeridian * cosMeridian * d * d) - 1;
        }
        
        //Equation to solve = c2 * Y² + c1 * Y + c0 = 0
        float s1, s2;
        if(solveEquation(c2, c1, c0, out s1, out s2))
        {
            if(isYEquars0)
            {
                pResultInf.x = pPointCurve1.x;
                pResultInf.y = s1;
                
                pResultSup.x = pPointCurve1.x;
                pResultSup.y = s2;
            }
            else
            {
                pResultInf.x = (s1 - f)/d;
                pResultInf.y = s1;
                
                pResultSup.x = (s2 - f)/d;
                pResultSup.y = s2;
            }
            
            return true;
        }
        
        pResultInf.x = 0;
        pResultInf.y = 0;
        
        pResultSup.x = 0;
        pResultSup.y = 0;
        
        return false;
    }
    
    /// <summary>
    /// Cubic Bézier in Bernstein form for one coordinate. t = 0 gives start, t = 1 gives end, and t
    /// = 0.5 gives 0.125·start + 0.375·control1 + 0.375·control2 + 0.125·end.
    /// </summary>
    private float Bezier4(float start, float control1, float control2, float end, float t)
    {
        return (1-t)*(1-t)*(1-t)*(start)+
                3*t*(1-t)*(1-t)*control1+
                3*t*t*(1-t)*control2+
                            t*t*t*(end);
    }

    private Vector3 Bezier4v(Vector3 start, Vector3 control1, Vector3 control2, Vector3 end, float t)
    {
        Vector3 result = Vector3.zero;
        result.x = Bezier4(start.x, control1.x, control2.x, end.x, t);
        result.y = Bezier4(start.y, control1.y, control2.y, end.y, t);
        result.z = Bezier4(start.z, control1.z, control2.z, end.z, t);
        return result;
    }
    
    /// <summary>
    /// Extrudes a three-sided tube of radius CurvesManager.Instance.CurveWidth along every curve in
    /// mCurves, using the raw points rather than the smoothed or closed lists. It merges the tubes
    /// into one mesh on this object's MeshFilter. Every curve needs at least two points.
    /// </summary>
    private void Create() 
    {
        CombineInstance[] lMesh = new CombineInstance[mCurves.Count];
        int count = 0;
        
        int nbSeg = 3;
        float radius = CurvesManager.Instance.CurveWidth;
        
        // The cross-section has nbSeg + 1 points: three around the circle at 0°, 120° and 240°,
        // plus a repeat of the 0° point. This lets U run from 0 to 1 without sharing a vertex
        // across the seam.
        Vector3[] cross = new Vector3[nbSeg + 1];
        
        Vector2[] circleVertices = new Vector2[cross.Length];
        
        float spinAngleStep = 2 * Mathf.PI / nbSeg;
        float spinAngle = 0;
        for(int j = 0;j < nbSeg; j++)
        {
            cross[j] = Vector3.zero;
            cross[j].x = Mathf.Cos(spinAngle) * radius;
            cross[j].y = Mathf.Sin(spinAngle) * radius;
            
            circleVertices[j] = new Vector2(j / (float)nbSeg, 0);
            spinAngle += spinAngleStep;
        }
        cross[nbSeg] = Vector3.zero;
        cross[nbSeg].x = radius;
        cross[nbSeg].y = 0;
        
        circleVertices[nbSeg] = new Vector2(1, 0);
        
        foreach(IList<Vector3> lCurve in mCurves)
        {
            Matrix4x4[] lEx = new Matrix4x4[lCurve.Count];
            Quaternion prevRot = Quaternion.identity;
            for(int i = 0; i < lCurve.Count; ++i)
            {
                if(i == 0)//first
                {
                    Vector3 dir = lCurve[1] - lCurve[0];
                    Quaternion lQuat = Quaternion.LookRotation(dir, Vector3.up);
                    prevRot = lQuat;
                    lEx[i] = Matrix4x4.TRS(lCurve[i], lQuat, Vector3.one);
                }
                else if(i != lCurve.Count - 1)//middle
                {
                    Vector3 dir = lCurve[i+1] - lCurve[i];
                    Quaternion quat = Quaternion.LookRotation(dir, Vector3.up);
                    // Turns larger than 20° between successive rings are halved by a slerp. This
                    // softens twisting at sharp corners, but the ring then does not face exactly
                    // along its segment.
                    if(Quaternion.Angle(prevRot, quat) > 20.0f)
                    {
                        quat = Quaternion.Slerp(prevRot, quat, 0.5f);
                    }
                    prevRot = quat;
                    lEx[i] = Matrix4x4.TRS(lCurve[i], quat, Vector3.one);
                }
                else if((lCurve[lCurve.Count - 1] - lCurve[0]).sqrMagnitude < 0.0001) //last...
                {
                    // On a closed curve (last point within 0.01 of the first), the last ring takes
                    // the first ring's direction so the two ends meet. On an open curve the last
                    // ring reuses the previous ring's rotation.
                    Vector3 dir = lCurve[1] - lCurve[0];
                    Quaternion quat = Quaternion.LookRotation(dir, Vector3.up);
                    lEx[i] = Matrix4x4.TRS(lCurve[i], quat, Vector3.one);
                }
                else
                {
                    lEx[i] = Matrix4x4.TRS(lCurve[i], prevRot, Vector3.one);
                }
            }
            // Each CombineInstance keeps its default zero transform. The CombineMeshes call below
            // passes useMatrices false, so that transform is not applied.
            lMesh[count].mesh = ExtrudeMesh(cross, circleVertices, lEx, true);
            lMesh[count].subMeshIndex = 0;
            count++;
        }
        
        Mesh mesh = new Mesh();
        mesh.name = "curves";
        mesh.subMeshCount = 3;
        
        GetComponent<MeshFilter>().mesh = mesh;
        // mergeSubMeshes true puts all the tubes into a single submesh. Setting the count to 3
        // afterwards keeps that geometry in submesh 0 and adds two empty submeshes.
        GetComponent<MeshFilter>().mesh.CombineMeshes(lMesh, true, false);
        GetComponent<MeshFilter>().mesh.subMeshCount = 3;
    }
    
    /// <summary>
    /// Places a copy of inputVertices at each extrusion matrix (one ring per matrix) and joins
    /// neighbouring rings with two triangles per pair of adjacent cross-section points. U comes
    /// from inputUV, and V runs from 0 on the first ring to 1 on the last. Example: 4 cross-section
    /// points and 10 matrices give 40 vertices and 9 × 18 = 162 indices, or 54 triangles.
    /// </summary>
    public Mesh ExtrudeMesh(Vector3[] inputVertices, Vector2[] inputUV, Matrix4x4[] extrusion, bool invertFaces)
    {
        int verticesLength = extrusion.Length;
        int segmentsCount = verticesLength - 1;  
        int vertCount = inputVertices.Length * verticesLength;
        int triCount = (inputVertices.Length - 1) * 6;
        int triIndicesCount = triCount * segmentsCount;
        
        Vector3[] vertices = new Vector3[vertCount];
        Vector2[] uvs = new Vector2[vertices.Length];
        int[] triangleIndices = new int[triIndicesCount];
        
        int vertIDx = 0;
        for(int currentVerticesID = 0; currentVerticesID < verticesLength; ++currentVerticesID){
            Matrix4x4 matrix = extrusion[currentVerticesID];
            float zCoordinate = (float)currentVerticesID / segmentsCount;
            for(int index = 0; index < inputVertices.Length; ++index){
                vertices[vertIDx] = matrix.MultiplyPoint(inputVertices[index]);
                uvs[vertIDx] = new Vector2(inputUV[index].x, zCoordinate);
                vertIDx++;
            }
        }
        
        for(int d1 = 0; d1 < segmentsCount; ++d1){
            // v and v1 are the first vertex indices of ring d1 and ring d1 + 1. The quad between
            // cross-section points d0 and d0 + 1 is split along the diagonal from v1 + d0 to v +
            // d0 + 1.
            int v = inputVertices.Length * d1;
            int v1 = inputVertices.Length * (d1 + 1);
            for(int d0 = 0; d0 < inputVertices.Length - 1; ++d0){
                int i = d1 * triCount + d0 * 6;
                triangleIndices[i + 0] = v + d0;
                triangleIndices[i + 1] = v1 + d0;
                triangleIndices[i + 2] = v + d0 + 1;
                triangleIndices[i + 3] = v1 + d0;
                triangleIndices[i + 4] = v1 + d0 + 1;
                triangleIndices[i + 5] = v + d0 + 1;
            }
        }
        
        // Swapping the first two indices of each triangle reverses its winding, which flips the
        // side that faces out. Create passes true.
        if (invertFaces){
            for (int i1 = 0; i1 < triangleIndices.Length / 3; i1++){
                int firstIndex = triangleIndices[i1 * 3];
                triangleIndices[i1 * 3] = triangleIndices[(i1 * 3) + 1];
                triangleIndices[(i1 * 3) + 1] = firstIndex;
            }
        }
    
        Mesh mesh = new Mesh();
        mesh.name = "torus";
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.subMeshCount = 3;
        mesh.SetTriangles(triangleIndices, 0);
        mesh.RecalculateNormals();
        return mesh;
    }
    
    /// <summary>
    /// Recovers a rotation from the upper 3×3 block. Each component's magnitude comes from a
    /// diagonal combination, clamped at 0 against rounding. x, y and z take the sign of the
    /// matching off-diagonal difference, while w stays non-negative; Mathf.Sign(0) is 1, so a zero
    /// component stays zero.
    /// </summary>
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Quaternion q = new Quaternion();
        q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2;
        q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2;
        q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2;
        q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2;
        q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
        q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
        q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));
        return q;
    }
    
    /// <summary>
    /// With a positive trace it sets w = √(1 + trace)/2 and divides the off-diagonal differences by
    /// 4w. Example: the identity has trace 3, so w = 1 and x = y = z = 0. A trace of zero or less
    /// falls back to LookRotation, with the third column as forward and the second as up, which
    /// avoids dividing by a small w.
    /// </summary>
    public static Quaternion GetRotation(Matrix4x4 matrix)
    {
        if (matrix.m00 + matrix.m11 + matrix.m22 <= 0f)
            return Quaternion.LookRotation(new Vector3(matrix.m02, matrix.m12, matrix.m22), new Vector3(matrix.m01, matrix.m11, matrix.m21));
        float qw = Mathf.Sqrt(1f + matrix.m00 + matrix.m11 + matrix.m22) / 2;
        float w = 4 * qw;
        float qx = (matrix.m21 - matrix.m12) / w;
        float qy = (matrix.m02 - matrix.m20) / w;
        float qz = (matrix.m10 - matrix.m01) / w;
        return new Quaternion(qx, qy, qz, qw);
    }
    
    /// <summary>
    /// Returns the translation column. For a label matrix this is the lifted centre mapped through
    /// the projection, since projectionMatrix has no translation of its own.
    /// </summary>
    public static Vector3 GetPosition(Matrix4x4 matrix)
    {
        float x = matrix.m03;
        float y = matrix.m13;
        float z = matrix.m23;
        return new Vector3(x, y, z);
    }
    
    /// <summary>
    /// Returns the lengths of the first three rows of the upper 3×3 block; for a pure rotation each
    /// is 1.
    /// </summary>
    public static Vector3 GetScale(Matrix4x4 m)
    {
        float scaleX = Mathf.Sqrt(m.m00 * m.m00 + m.m01 * m.m01 + m.m02 * m.m02);
        float scaleY = Mathf.Sqrt(m.m10 * m.m10 + m.m11 * m.m11 + m.m12 * m.m12);
        float scaleZ = Mathf.Sqrt(m.m20 * m.m20 + m.m21 * m.m21 + m.m22 * m.m22);
        return new Vector3(scaleX, scaleY, scaleZ);
    }
    
    private void OnEnable()
    {
        ShowCurve();
    }
    
    private void OnDisable()
    {
        HideCurve();
    }
}
