/*
 * Scrolls the renderer's main texture offset every frame at scrollSpeed per second. The step is
 * scaled by Time.deltaTime, so scrolling pauses when timeScale is 0.
 */
using UnityEngine;

public class TextureOffsetScroller : MonoBehaviour {
	public Vector2 scrollSpeed;
	
	private Renderer thisRenderer;

	void Start () 
	{
		thisRenderer = GetComponent<Renderer>();
	}

	void Update () 
	{
		Vector2 textureOffset = thisRenderer.material.mainTextureOffset;
		
		textureOffset += scrollSpeed * Time.deltaTime;
		
		thisRenderer.material.mainTextureOffset = textureOffset;
	}
}
