/*
 * Wall turret that fires at most once per firingInterval, and only when the player is within
 * attackDistance. It circle-casts forward from firingPoint and fires a pooled projectile if the
 * first hit is the player, either straight ahead or aimed at the player.
 */
using UnityEngine;

/// <summary>
/// 墙上的炮台，玩家在前方时发射子弹
/// </summary>
public class WallFace : MonoBehaviour {
	public Transform firingPoint;				//子弹发射初始点
	public Projectile projectilePrefab;			//发射的子弹样式

	public bool aimPlayer;						//是否直接瞄准玩家

	private float lastFiringTime;				//上次发射的时间
	public float firingInterval = 1f;			//子弹发射间隔
	public float attackDistance = 500f;			//攻击距离

	//检测玩家并发射子弹
	private void Update() {
		// lastFiringTime advances only when a shot is fired, so the cast repeats every frame until
		// the player is seen.
		if(Time.time - lastFiringTime < firingInterval) {
			return;
		}

		//如果玩家距离过远
		if(Vector3.Distance(Player.instance.transform.position, transform.position) > attackDistance) {
			return;
		}

		//临时忽略自身碰撞体，检测前方是否有玩家
		int oldLayer = gameObject.layer;
		// Physics2D casts skip the Ignore Raycast layer by default, so the turret's own collider
		// cannot block the cast. The old layer is restored at the end.
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		float sign = Mathf.Sign(transform.localScale.x);
		RaycastHit2D hit = Physics2D.CircleCast(firingPoint.position, 5f, firingPoint.right * sign);

		//如果玩家在前方，设置子弹位置和速度
		if(hit.collider != null && hit.collider.CompareTag("Player")) {
			Projectile projectile = ObjectPool.Spawn(projectilePrefab);
			Vector3 position = firingPoint.position;
			Vector3 direction = Vector3.right * sign;
			if(aimPlayer) {
				direction = (Player.instance.transform.position - firingPoint.position).normalized;
			}
			projectile.transform.position = position;
			direction.z = 0;
			projectile.velocity = direction * projectile.velocity.magnitude;
			projectile.transform.localEulerAngles = Quaternion.FromToRotation(Vector3.right, direction).eulerAngles;
			projectile.owner = transform;
			lastFiringTime = Time.time;
		}
		gameObject.layer = oldLayer;
	}
}
