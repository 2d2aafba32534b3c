/*
 * Each frame, outlines a collider with a closed rectangle drawn through a CustomLineRenderer, and
 * the outline follows the collider's rotation, scale and position.
 */
using UnityEngine;

public class BoundsOutlineRenderer2D : MonoBehaviour
{
	public CustomLineRenderer lineRenderer;

	public Collider targetCollider;
	
	public float offsetZ = -0.1f;

	Vector3[] _vertices = new Vector3[4];
	public Vector3[] vertices
	{
		get
		{
			return _vertices;
		}
	}

	void Start()
	{
		// Sets five points: four corners plus the first corner again to close the loop. This must
		// run before SetPosition, which ignores indices beyond the count.
		lineRenderer.SetVertexCount(5);
	}

	public void Update ()
	{
		Transform t = targetCollider.transform;
		
	    Matrix4x4 localToWorld = t.localToWorldMatrix;

		// The transform is reset so the world-aligned bounds report the collider's own unrotated,
		// unscaled extents. The saved matrix then maps the corners back, and the original values
		// are restored afterwards.
		Quaternion originalRotation = t.rotation;
		Vector3 originalScale = t.localScale;
		Vector3 originalPosition = t.position;

		t.rotation = Quaternion.identity;
		t.localScale = Vector3.one;
		t.position = Vector3.zero;
		
		Vector3 extents = targetCollider.bounds.extents;

		// Corners run counter-clockwise from bottom-left on the -z face, shifted by offsetZ in
		// local space; a 2 by 1 box gives corners from (-1,-0.5) to (1,0.5) before the matrix is
		// applied.
		vertices[0] = localToWorld.MultiplyPoint3x4 (new Vector3(-extents.x, -extents.y, -extents.z + offsetZ));
		vertices[1] = localToWorld.MultiplyPoint3x4 (new Vector3(extents.x, -extents.y, -extents.z + offsetZ));
		vertices[2] = localToWorld.MultiplyPoint3x4 (new Vector3(extents.x, extents.y, -extents.z + offsetZ));
		vertices[3] = localToWorld.MultiplyPoint3x4 (new Vector3(-extents.x, extents.y, -extents.z + offsetZ));

		for (int i = 0; i < 4; ++i)
		{
			lineRenderer.SetPosition(i, vertices[i]);
		}
		
		lineRenderer.SetPosition(4, vertices[0]);

		t.rotation = originalRotation;
		t.localScale = originalScale;
		t.position = originalPosition;
	}
}
