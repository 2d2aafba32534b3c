/*
 * Sets a renderer's main texture every frame to match a toggle button's selected state. The
 * renderer and button are taken from the same object when unassigned, and null or already-applied
 * textures are skipped.
 */
using UnityEngine;

public class ToggleButtonTextureModifier : MonoBehaviour
{
	public ColliderToggleButton toggleButton;
	public Renderer targetRenderer;
	public Texture2D normalTexture;
	public Texture2D selectedTexture;
	
	
	// Use this for initialization
	void Start()
	{
		if (targetRenderer == null)
		{
			targetRenderer = GetComponent<Renderer>();
		}
		
		if (toggleButton == null)
		{
			toggleButton = GetComponent<ColliderToggleButton>();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (toggleButton.isSelected)
		{
			ChangeTexture(selectedTexture);
		}
		else
		{
			ChangeTexture(normalTexture);
		}
	}
	
	void ChangeTexture(Texture2D texture)
	{
		if (texture != null && targetRenderer.material.mainTexture != texture)
		{
			targetRenderer.material.mainTexture = texture;
		}
	}
}
