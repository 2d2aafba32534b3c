/*
 * Props is an Entity subclass that adds nothing of its own.
 */
using UnityEngine;

public class Props : Entity {

}
