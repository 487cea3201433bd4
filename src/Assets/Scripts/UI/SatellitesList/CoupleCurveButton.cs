/*
 * Holds two curve button references, First and Second, both null until assigned elsewhere.
 */
using static CoverageDataManager.Core.Database.Identity;
using UnityEngine;

public class CoupleCurveButton : MonoBehaviour
{
    public CurveButton First = null;
    public CurveButton Second = null;
    
    // Use this for initialization
    void Start () {
    }
}
