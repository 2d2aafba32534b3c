/*
 * Steps spriteRenderer through frames at frameRate. A looping animation wraps to the first frame;
 * otherwise it stops on the last.
 */
using UnityEngine;
using System.Linq;

public class SimpleSpriteAnimator : MonoBehaviour 
{
	public float frameRate = 30;
	public SpriteRenderer spriteRenderer;
	
	public bool loop = true;
	
	public Sprite[] frames;
	
	private int currentFrameIndex;
	
	private float timer = 0;
	private float secondsPerFrame;

	void Start () 
	{
		currentFrameIndex = 0;
		spriteRenderer.sprite = frames[currentFrameIndex];
	}
	
	void Update () 
	{
		if(loop || currentFrameIndex < frames.Length - 1)
		{
			timer += Time.deltaTime;
			
			secondsPerFrame = 1.0f / frameRate;
			
			// Leftover time carries over, so a slow frame can advance several sprites. At 30 fps,
			// a 0.08 s delta steps twice and leaves about 0.013 s.
			while (timer > secondsPerFrame)
			{
				timer = timer-secondsPerFrame;
				
				currentFrameIndex++;
				if(currentFrameIndex >= frames.Length) 
				{
					if(loop)
					{
						currentFrameIndex = 0;
					}
					else
					{
						currentFrameIndex = frames.Length - 1;
					}
				}
				
				spriteRenderer.sprite = frames[currentFrameIndex];
			}
		}
	}
	
	[ContextMenu("Sort Frames")]
	public void SortFrames()
	{
		// Orders frames by name as strings, so f10 comes before f2.
		frames = frames.OrderBy(i => i.name).ToArray();
	}
}
