using UnityEngine;

public class ToggleButtonColorModifier : MonoBehaviour
{
	public ColliderToggleButton toggleButton;
	public Renderer targetRenderer;
	public Color normalColor = Color.white;
	public Color selectedColor = Color.white;
	
	
	void OnEnable()
	{
		// Removing before adding keeps a repeated enable from subscribing the handler twice. Awake
		// runs first, so toggleButton may also come from the GetComponent fallback.
		toggleButton.ButtonSelectedStateChangedEvent -= OnSelected;
		toggleButton.ButtonSelectedStateChangedEvent += OnSelected;
	}
	
	void OnDisable()
	{
		toggleButton.ButtonSelectedStateChangedEvent -= OnSelected;
	}
	
	
	// Use this for initialization
	void Awake()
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
	
	
	void OnSelected(ColliderToggleButton sender)
	{
		// Reads the toggle's current state directly rather than the sender.
		if (toggleButton.isSelected)
		{
			ChangeColor(selectedColor);
		}
		else
		{
			ChangeColor(normalColor);
		}
	}
	
	
	void ChangeColor(Color color)
	{
		// Renderer.material creates an instance for this renderer, so the shared material stays
		// untouched.
		targetRenderer.material.color = color;
	}
}
