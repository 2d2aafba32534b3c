/*
 * An enemy that hops toward the player while the player is within attackDistance. It waits a
 * random 0.5 to 1 s of grounded time between jumps, switches between its Idle and Jump animations
 * by a ground check, and on contact damages the player, knocks them back and recoils slightly.
 */
using UnityEngine;

public class Lavamon : Enemy
{
	Collider2D _collider2D;
	public int damage = 10;
	public float damageForce = 10.0f;
	public float jumpForce = 200.0f;
	public float attackDistance = 100.0f;
	float jumpElapsed;
	float nextJumpTime;

	Animator animator;

	protected override void Start()
	{
		base.Start();
		nextJumpTime = Random.Range(0.5f, 1.0f);

		_collider2D = GetComponent<Collider2D>();
		animator = GetComponent<Animator>();
	}

	bool IsGrounded()
	{
		var leftBottom = transform.position;
		leftBottom.y = _collider2D.bounds.min.y;
		leftBottom.y -= 0.1f;

		// Casts three short rays downward, starting 0.1 below the collider, at 0, 1/3 and 2/3 of
		// its width; trigger colliders do not count as ground.
		for (int i = 0; i < 3; i++)
		{
			leftBottom.x = Mathf.Lerp(_collider2D.bounds.min.x, _collider2D.bounds.max.x, i / 3.0f);

			var hit = Physics2D.Raycast(leftBottom, -Vector2.up, 0.3f);

			if (hit.collider != null && !hit.collider.isTrigger)
			{
				return true;
			}
		}

		return false;
	}

	public override void AddForce(Vector3 force)
	{
		GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
	}

	void Update()
	{
		bool grounded = IsGrounded();

		if (grounded)
		{
			animator.Play("Idle");
		} else {
			animator.Play("Jump");
		}
	}

	void FixedUpdate()
	{
		if (Vector3.Distance(Player.instance.transform.position, transform.position) > attackDistance) return;

		bool grounded = IsGrounded();

		if (grounded)
		{
			// Time counts only while the enemy stands on the ground, so airtime does not shorten
			// the wait.
			jumpElapsed += Time.fixedDeltaTime;
		}

		if (jumpElapsed > nextJumpTime && grounded)
		{
			jumpElapsed = 0.0f;
			nextJumpTime = Random.Range(0.5f, 1.0f);


			var direction = new Vector3();
			direction.y = 5;
			direction.x = Mathf.Sign(Player.instance.transform.position.x - transform.position.x) * 2.0f;

			transform.localScale = new Vector3(-Mathf.Sign(direction.x), 1f);

			// (±2, 5) normalised is about (±0.37, 0.93); with jumpForce 200, that gives an impulse
			// of about (74, 186).
			var jumpImpulse = direction.normalized * jumpForce;
			GetComponent<Rigidbody2D>().AddForce(jumpImpulse, ForceMode2D.Impulse);
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject == Player.instance.gameObject)
		{
			Player.instance.ApplyDamage(damage);
			
			var forceDir = (Player.instance.transform.position - transform.position).normalized * damageForce;
			Player.instance.AddForce(forceDir);

			// apply recoil effect for the lavamon
			GetComponent<Rigidbody2D>().AddForce(-forceDir * 0.015f, ForceMode2D.Impulse);
		}
	}
}
