/*
 * Builds a flat mesh that draws a polyline from per-point positions, widths and colors.
 * SetVertexCount must be called first: it sizes the point list, rebuilds the index and UV arrays
 * and reapplies the start-to-end gradients. SetPosition, SetWidth and SetColor then edit single
 * points. UpdateMesh turns the points into two vertices each whenever a camera is about to render
 * the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomLineVertex
{
	public Vector3 position = Vector3.zero;
	public Color color = Color.white;
	public float width = 1f;
}

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CustomLineRenderer : MonoBehaviour 
{
	Mesh mesh;

	int[] indices;
	Vector2[] UVs;

	List<CustomLineVertex> points;

	public float startWidth = 1f;
	public float endWidth = 1f;
	public Color startColor = Color.white;
	public Color endColor = Color.white;

	void Awake()
	{
		// Created in Awake, so other components can call SetVertexCount from their own Start.
		mesh = new Mesh();
		points = new List<CustomLineVertex>();
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}
	
	void Start ()
	{
		UpdateMesh(Camera.main);
	}

	void OnWillRenderObject()
	{
		UpdateMesh(Camera.current);
	}

	void UpdateMesh(Camera renderCamera)
	{
		if (points.Count == 0)
			return;
		
		// These arrays come from the mesh, so SetVertexCount already fixed their length at two
		// entries per point.
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		Color[] colors = mesh.colors;

		Vector3 previousYawViewDir = Vector3.zero;

		for (int i = 0; i < points.Count; ++i)
		{
			Vector3 forward = Vector3.back;

			Vector3 toNextPoint = new Vector3();

			// The last point takes its direction from the first segment. Together with the copy
			// below, this gives a closed line, whose last point repeats the first, a single shared
			// joint at the seam.
			if (i == points.Count - 1)
			{
				toNextPoint = points[1].position - points[0].position;
			}
			else
			{
				toNextPoint = points[i + 1].position - points[i].position;
			}

			// This side direction lies in the XY plane: a segment from (0,0,0) to (2,0,0) gives
			// (0,1,0).
			Vector3 yawViewDir = Vector3.Cross(toNextPoint, forward).normalized;

			// Averaging with the previous segment's side direction angles each vertex pair across
			// the joint; with width 1 the example above puts the pair at y -0.5 and 0.5. For the
			// first point the previous direction is zero, so only its own segment counts.
			Vector3 normal = (previousYawViewDir + yawViewDir).normalized * points[i].width / 2f;

			vertices[i * 2] = points[i].position - normal;
			vertices[i * 2 + 1] = points[i].position + normal;

			normals[i * 2] = normals[i * 2 + 1] = forward;
			colors[i * 2] = colors[i * 2 + 1] = points[i].color;
			
			previousYawViewDir = yawViewDir;
		}
		
		vertices[0] = vertices[(points.Count - 1) * 2];
		vertices[1] = vertices[(points.Count - 1) * 2 + 1];
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.colors = colors;
		mesh.uv = UVs;
		
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}

	public void SetVertexCount(int vertexCount)
	{
		// Each point has two vertices, so a cap of 32767 points keeps the mesh at no more than
		// 65534 vertices.
		vertexCount = Mathf.Clamp(vertexCount, 0, 32767);

		if (points.Count > vertexCount)
		{
			points.RemoveRange(vertexCount, points.Count - vertexCount);
		}

		while (points.Count < vertexCount)
		{
			points.Add(new CustomLineVertex());
		}

		// Cleared first, so the old triangles cannot refer past a shorter vertex array.
		mesh.Clear();
		mesh.vertices = new Vector3[points.Count * 2];
		mesh.normals = new Vector3[points.Count * 2];
		mesh.colors = new Color[points.Count * 2];

		indices = new int[points.Count * 6];

		UVs = new Vector2[points.Count * 2];

		// Segment i joins pairs i and i+1 with two triangles: (2i, 2i+1, 2i+2) and (2i+3, 2i+2,
		// 2i+1).
		for (int i = 0; i < points.Count - 1; ++i)
		{
			indices[i * 6 + 0] = i * 2;
			indices[i * 6 + 1] = i * 2 + 1;
			indices[i * 6 + 2] = i * 2 + 2;
			indices[i * 6 + 3] = i * 2 + 3;
			indices[i * 6 + 4] = i * 2 + 2;
			indices[i * 6 + 5] = i * 2 + 1;
		}

		for (int i = 0; i < points.Count; ++i)
		{
			// U runs from 0 to 1 along the line, e.g. 0, 0.25, 0.5, 0.75, 1 for five points; V is
			// 0 on the minus side and 1 on the plus side.
			UVs [i * 2] = UVs [i * 2 + 1] = new Vector2((float) i / (points.Count - 1), 0);
			UVs [i * 2 + 1].y = 1;
		}

		mesh.SetTriangles(indices, 0);
		
		// Reapplies the inspector gradients, so every resize overwrites widths and colors set
		// earlier for single points.
		SetColor(startColor, endColor);
		SetWidth(startWidth, endWidth);
	}

	public void SetPosition(int pointIndex, Vector3 position)
	{
		// Out-of-range indices are ignored without notice, and this includes any call made before
		// SetVertexCount.
		if (pointIndex < 0 || pointIndex >= points.Count)
			return;

		points[pointIndex].position = position;
	}

	public void SetWidth(int pointIndex, float width)
	{
		if (pointIndex < 0 || pointIndex >= points.Count)
			return;
		
		points[pointIndex].width = width;
	}

	public void SetColor(int pointIndex, Color color)
	{
		if (pointIndex < 0 || pointIndex >= points.Count)
			return;
		
		points[pointIndex].color = color;
	}

	public void SetWidth(float startWidth, float endWidth)
	{
		for (int i = 0; i < points.Count; ++i)
		{
			points[i].width = Mathf.Lerp(startWidth, endWidth, (float) i / (points.Count - 1));
		}
	}

	public void SetColor(Color startColor, Color endColor)
	{
		for (int i = 0; i < points.Count; ++i)
		{
			points[i].color = Color.Lerp(startColor, endColor, (float) i / (points.Count - 1));
		}
	}
}
