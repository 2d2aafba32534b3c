/*
 * Calls Kill directly instead of ApplyDamage, and ignores colliders that are not tagged Player or
 * have no Entity.
 */
using UnityEngine;

/// <summary>
/// 地刺类，如果触发到了Player tag的对象，就让其Kill
/// </summary>
public class Spike : MonoBehaviour {

	private void OnTriggerEnter2D(Collider2D col) {
		if(!col.CompareTag("Player")) {
			return;
		}

		Entity entity = col.GetComponent<Entity>();
		if(entity != null) {
			entity.Kill();
		}
	}
}
