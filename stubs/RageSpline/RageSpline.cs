// Stands in for the RageSpline plug-in: the spline outline renderer, which here keeps its points and colours but draws nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A closed spline drawn as an outline (and fill) on its GameObject.
/// </summary>
public class RageSpline : MonoBehaviour
{
	/// <summary>
	/// One control point, in world space, with its two handles.
	/// </summary>
	[System.Serializable]
	public class SplinePoint
	{
		public Vector3 position;
		public Vector3 inCtrl;
		public Vector3 outCtrl;
		public float width = 1F;
		public bool natural;
	}

	public List<SplinePoint> points = new List<SplinePoint>();
	public Color outlineColor1 = Color.black;
	public Color fillColor1 = Color.white;
	/// <summary>Number of mesh vertices per spline segment.</summary>
	public int VertexDensity = 3;

	/// <summary>
	/// Moves point index to pos, adding points up to index when the spline is shorter.
	/// </summary>
	public void SetPointWorldSpace(int index, Vector3 pos)
	{
		while (points.Count <= index)
		{
			points.Add(new SplinePoint());
		}
		points[index].position = pos;
	}

	/// <summary>
	/// Inserts a point at index with its handles, its outline width and whether its handles are
	/// kept aligned.
	/// </summary>
	public void AddPointWorldSpaceAll(int index, Vector3 pos, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		points.Insert(index, new SplinePoint { position = pos, inCtrl = inCtrl, outCtrl = outCtrl, width = width, natural = natural });
	}

	public void ClearPoints()
	{
		points.Clear();
	}

	public void SetOutlineColor1(Color color)
	{
		outlineColor1 = color;
	}

	public void SetFillColor1(Color color)
	{
		fillColor1 = color;
	}

	/// <summary>
	/// Rebuilds the mesh from the points; nothing is drawn here.
	/// </summary>
	public void RefreshMesh()
	{
	}
}
