using UnityEngine;

/// <summary>
/// Anything with hit points: the player, props and enemies. A hit lowers hp and hurts, or kills at
/// zero; isHurt stays true for hurtDuration seconds after a hit.
/// </summary>
public class Entity : MonoBehaviour
{
	public int hp;
	public int hpMax = 1;
	public float hurtDuration = 0.5f;
	public Transform destructionEffectPrefab;

	float hurtEndTime = -1;

	public bool isHurt { get { return Time.time < hurtEndTime; } }

	/// <summary>
	/// Starts at full health.
	/// </summary>
	protected virtual void Start()
	{
		hp = hpMax;
	}

	public void ApplyDamage(int damage)
	{
		hp -= damage;

		if (hp <= 0)
		{
			Kill();
		}
		else
		{
			OnHurt(damage);
		}
	}

	protected virtual void OnHurt(int damage)
	{
		hurtEndTime = Time.time + hurtDuration;
	}

	/// <summary>
	/// Entities without a body of their own, such as props, take no knockback.
	/// </summary>
	public virtual void AddForce(Vector3 force)
	{
	}

	/// <summary>
	/// Leaves the destruction effect from the pool and removes the object.
	/// </summary>
	public virtual void Kill()
	{
		if (destructionEffectPrefab != null)
		{
			ObjectPool.Spawn(destructionEffectPrefab, transform.position);
		}
		Destroy(gameObject);
	}
}
