/*
 * Holds a list of curves, each a list of points, along with a uniform scale matrix built in Start
 * and a shared line material created on demand. Curves are added and removed by reference, so
 * AddCurve must run after Start has created the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurveViewer : MonoBehaviour
{
	#region Singleton
	private static Material sLineMaterial;

	public Transform earth;
	public Material CurveMaterial;
	public float Scale = 1.0f;

	#endregion

	#region Fields

	private IList<IList<Vector3>> mCurves;
	private Matrix4x4 mProjectionMatrix;

	#endregion

	#region Properties

	public Matrix4x4 ProjectionMatrix
	{
		get { return mProjectionMatrix; }
		set { mProjectionMatrix = value; }
	}

	#endregion
	#region Unity Methods

	void Start()
	{
		// Create a new curves list
		this.mCurves = new List<IList<Vector3>>();
		// No translation or rotation; a Scale of 2 doubles every point's coordinates.
		this.mProjectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, this.Scale * Vector3.one);
	}

	#endregion

	public void AddCurve(IList<Vector3> pCurve)
	{
		this.mCurves.Add(pCurve);
	}

	public void RemoveCurve(IList<Vector3> pCurve)
	{
		this.mCurves.Remove(pCurve);
	}

	static void CreateLineMaterial()
	{
		// The material is static, so it is built once for all instances. Its hide flags keep it
		// out of the hierarchy, out of saved scenes and alive across scene loads.
		if (!sLineMaterial)
		{
			// Unity has a built-in shader that is useful for drawing
			// simple colored things.
			sLineMaterial = new Material(@"Shader ""Lines/Colored Blended"" {" +
					@"SubShader { Pass {" +
					@"     Blend SrcAlpha OneMinusSrcAlpha" +
					@"     ZWrite Off Cull Off Fog { Mode Off }" +
					@"     BindChannels {" +
					@"      Bind ""vertex"", vertex Bind ""color"", color }" +
					@"} } }"
			);
			sLineMaterial.hideFlags = HideFlags.HideAndDontSave;
			sLineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

}
