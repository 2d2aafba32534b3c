/*
 * Multiplies localScale once in Awake by how the screen's aspect compares with
 * aspectRatioWidth:aspectRatioHeight.
 */
using UnityEngine;

public class TransformScaleAspectRatioController : MonoBehaviour {

	public float aspectRatioWidth = 3;
	public float aspectRatioHeight = 4;
	
	public bool updateTransformScale = true;
	
	void Awake () 
	{
		if(updateTransformScale)
		{
			transform.localScale *= scaleModifier;
		}
	}

	public float scaleModifier
	{
		get
		{	
			// E.g. a 1080x1920 screen with 3:4 gives 0.5625 / 0.75 = 0.75.
			return 
				(float)Screen.width / Screen.height / (aspectRatioWidth / aspectRatioHeight);
		}
	}
}
