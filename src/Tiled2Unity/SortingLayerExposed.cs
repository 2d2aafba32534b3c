/*
 * Declares an empty MonoBehaviour in the Tiled2Unity namespace, with no behavior.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public class SortingLayerExposed : MonoBehaviour
    {
    }
}
