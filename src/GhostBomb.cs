/*
 * An enemy that begins chasing once the player comes within attackDistance, pushing itself toward
 * the player every physics step. On contact it damages the player and knocks them away.
 */
using UnityEngine;

public class GhostBomb : Enemy
{
	public int damage = 10;
	public float damageForce = 10.0f;
	public float attackDistance = 500.0f;
	public float followSpeed = 10.0f;

	bool followPlayer;

	Rigidbody2D _rigidbody;

	protected override void Start()
	{
		base.Start();
		_rigidbody = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		if (followPlayer)
		{
			var dir = (Player.instance.transform.position - transform.position).normalized;
			dir.z = 0;
			_rigidbody.AddForce(dir * followSpeed);
		}
	}
	
	void Update()
	{
		if (Vector3.Distance(Player.instance.transform.position, transform.position) > attackDistance) return;


		// Nothing shown clears this flag, so once triggered the chase continues even if the player
		// moves out of range.
		followPlayer = true;
	}
	
	public override void AddForce(Vector3 force)
	{
		GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
	}
	
	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.collider.CompareTag("Player"))
		{
			Player.instance.ApplyDamage(damage);
			
			var forceDir = (Player.instance.transform.position - transform.position).normalized * damageForce;
			Player.instance.AddForce(forceDir);
		}
	}
}
