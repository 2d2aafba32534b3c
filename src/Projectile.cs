/*
 * Moves a pooled projectile in a straight line by velocity each frame and recycles it after life
 * seconds or on contact. When it hits an Entity, it applies damage, knockback along its direction
 * of travel and a hit sound.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 子弹类，逻辑见Update.碰撞到与发射者不同Tag的对象时执行Kill
/// </summary>
public class Projectile : MonoBehaviour {
	public Vector3 velocity;					//子弹速度

	public float life = 1f;						//子弹存在时间
	public bool destroyOnContact = true;		//接触时销毁
	public float damageForce = 10;				//击退力
	public int damage = 10;						//伤害

	public Transform creationEffectPrefab;		//创建时的效果
	public Transform destructionEffectPrefab;	//销毁时的效果
	public Transform owner;						//表示扔出子弹的obj

	public AudioClip hitSound;					//击中的音效

	protected float elapsedTime;				//子弹已存在的时间

	private void OnEnable() {
		StartCoroutine(DelayCreationEffect());
	}

	private IEnumerator DelayCreationEffect() {
		// Waiting one fixed step lets spawners such as PlayerController and WallFace set the
		// position after ObjectPool.Spawn, before the creation effect is placed.
		yield return new WaitForFixedUpdate();
		if(creationEffectPrefab != null) {
			ObjectPool.Spawn(creationEffectPrefab, transform.position);
		}
	}

	private void Update() {
		elapsedTime += Time.deltaTime;
		if(elapsedTime > life) {
			Kill();
			return;
		}
		transform.position += velocity * Time.deltaTime;
	}

	protected virtual void Kill() {
		ObjectPool.Recycle(gameObject);
		// Resetting elapsedTime lets a recycled instance live its full life again when it is
		// reused.
		elapsedTime = 0;
		
		if(destructionEffectPrefab != null) {
			ObjectPool.Spawn(destructionEffectPrefab, transform.position);
		}
	}

	protected virtual void OnTriggerEnter2D(Collider2D other) {
		//与发射者Tag相同的对象不受攻击
		if(owner != null && owner.CompareTag(other.tag)) {
			return;
		}
		
		//子弹是否接触敌人而停止
		bool killed = false;
		if(destroyOnContact) {
			Kill();
			killed = true;
		}

		var otherComponent = other.GetComponent<Entity>();
		//如果这个对象有Entity组件，则造成伤害并击退
		if(otherComponent != null) {
			otherComponent.ApplyDamage(damage);

			Vector3 force = velocity.normalized * damageForce;
			otherComponent.AddForce(force);

			// The killed flag keeps Kill from running twice when destroyOnContact has already
			// recycled the projectile.
			if(!killed) {
				Kill();
			}

			AudioManager.PlaySound(hitSound);
		}
	}
}
