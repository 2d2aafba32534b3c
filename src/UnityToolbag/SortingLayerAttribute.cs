using UnityEngine;

namespace UnityToolbag
{
	/// <summary>
	/// Place on a string to display it as a layer selector in the inspector.
	/// </summary>
	/// <example>
	/// public class Example : MonoBehaviour {
	///   [SortingLayer]
	///   public string layer;
	/// }
	/// </example>
	public class SortingLayerAttribute : PropertyAttribute { }
}
