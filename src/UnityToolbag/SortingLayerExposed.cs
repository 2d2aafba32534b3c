/*
 * Has no fields or methods; it only adds an entry under UnityToolbag in the component menu.
 */
using UnityEngine;

namespace UnityToolbag
{
	[AddComponentMenu("UnityToolbag/Sorting Layer Exposed")]
	public class SortingLayerExposed : MonoBehaviour
	{
	}
}
