using UnityEngine;

/// <summary>
/// Base of the enemies; it adds nothing to Entity, so the player's projectiles hurt it like any
/// entity of another tag.
/// </summary>
public class Enemy : Entity
{
}
