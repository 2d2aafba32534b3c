/*
 * Fills every vertex colour of a mesh with one colour. It does this each frame when alwaysUpdating
 * is set, or on demand through SetColor.
 */
using UnityEngine;

public class MeshColorModifier : MonoBehaviour {


	#region Editor

	public MeshFilter meshFilter;

	public Color color = Color.white;

	public bool alwaysUpdating;

	#endregion


	private Color[] colors;

	
	private void Awake () {
		if (meshFilter == null) {
			meshFilter = GetComponent<MeshFilter>();
		}

		// Sized once to the vertex count, so the array is reused on every update. Reading
		// meshFilter.mesh gives this object its own mesh instance, which keeps the colours off
		// other users of the shared asset.
		colors = new Color[meshFilter.mesh.vertices.Length];
	}

	private void Update () {
		if (alwaysUpdating) {
			UpdateMeshColors();
		}
	}

	private void UpdateMeshColors () {
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = color;
		}

		meshFilter.mesh.colors = colors;
	}

	public void SetColor (Color color) {
		this.color = color;

		UpdateMeshColors();
	}
}
