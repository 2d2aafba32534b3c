/*
 * The player entity, with a lazily found, cached static instance. When hurt, it stops the
 * controller, shakes the camera and plays a sound. Forces are passed to PlayerController with z
 * dropped. Kill hides the player, spawns an effect and calls GameOver.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(PlayerController))]
public class Player : Entity
{
	public static Player instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<Player>();
			}

			return _instance;
		}
	}

	static Player _instance;

	public PlayerController playerController;
	public AudioClip hurtSound;

	protected override void OnHurt(int damage)
	{
		base.OnHurt(damage);
		playerController.velocity = Vector3.zero;
		// Finishes any running shake so the camera does not drift from stacked offsets.
		Camera.main.transform.DOComplete();
		Camera.main.DOShakePosition(0.3f, 10.0f, 50, 90.0f);
		AudioManager.PlaySound(hurtSound);
	}

	public override void AddForce(Vector3 force)
	{
		base.AddForce(force);
		force.z = 0;
		playerController.AddForce(force);
	}
	
	public override void Kill()
	{
		gameObject.SetActive(false);
		if (destructionEffectPrefab != null)
		{
			ObjectPool.Spawn<Transform>(destructionEffectPrefab, transform.position);
		}
		GameManager.instance.GameOver();
		
		Camera.main.transform.DOComplete();
		Camera.main.DOShakePosition(0.3f, 10.0f, 50, 90.0f);
	}
}
