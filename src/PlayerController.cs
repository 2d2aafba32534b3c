/*
 * Drives the player character from GameInputManager input each frame: running, multi-jumps with a
 * held-jump boost, wall sliding and wall jumps, firing, animation choice and dust effects. Update
 * sets velocity, gravity and drag, then calls EntityController.Update last, so those values are in
 * place when it runs. The collision callback registered in Awake reports ground, ceiling and wall
 * contacts back to this class. It resets jumpCount, cancels the jump boost and sets isSlidingWall,
 * which Update uses and then clears every frame.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// 此类用于处理玩家操作
/// </summary>
public class PlayerController : EntityController {
	public Animator animator;

	public float runSpeed = 5f;				//地面上左右移动的速度
	public float inAirRunSpeed = 2f;		//空中左右移动的速度
	public int maxJumpCount = 2;			//最多能跳几次
	public float jumpSpeed = 200f;			//跳跃时初速度
	public float extendedJumpSpeed = 1000f;	//长按跳跃按键时的加速度
	public float extendedJumpWindow = 0.2f;	//允许长按的時間，單位為秒

	public bool canWallJump = true;			//是否有爬牆下滑技能
	public float wallJumpSpeed = 150f;		//牆跳时跳出去的速度
	public float wallDrag = 300f;			//爬牆下滑的摩擦力

	public float runSpeedMultiplierWhileAttack = 0.2f;//攻击时的移动速度(相对于移动速度)
	public float gravityMultiplierWhileAttack = 0.8f;//攻击时的重力加速度(相对于重力加速度)

	public Projectile projectilePrefab;			//使用的子弹prefab
	public Projectile projectilePrefabLv2;		//二级子弹
	public Projectile projectilePrefabLv3;		//三级子弹

	public Transform projectileFiringPointSide;	//发射位置——左右
	public Transform projectileFiringPointUp;	//发射位置——上
	public Transform projectileFiringPointDown;	//发射位置——下

	public Transform jumpDustPrefab;			//跳跃时的粒子效果
	public Transform landDustPrefab;			//着地时的粒子效果
	public Transform wallDustPrefab;			//蹬墙跳或爬墙时的粒子效果

	public bool canControl = true;
	private int jumpCount = 0;
	private float jumpTime;
	/// <summary>
	/// These hold the inspector values captured in Awake. Update overwrites gravity and drag every
	/// frame and restores these values when the player is not attacking or running.
	/// </summary>
	private float originalGravity;
	private float originalDrag;
	private bool isSlidingWall = false;
	private int wallSlideDirection = 0;
	private float wallDustSpawnInterval = 0.1f;
	private float lastWallDustSpawnTime;
	private Collider2D _collider2D;

	private bool canJump {
		get{
			return IsGrounded ();
		}
	}

	void Awake () {
		characterController.onControllerCollidedEvent += OnControllerCollidedEvent;
		originalGravity = gravity;
		originalDrag = drag;
		_collider2D = GetComponent<Collider2D>();
	}

	/// <summary>
	/// Controller “磕”到物体上时，判断为碰撞并触发事件
	/// </summary>
	/// <param name="hit">碰撞信息。其中结构体的normal为碰撞后法线的方向，从表面指向运动物体外部</param>
	private void OnControllerCollidedEvent(RaycastHit2D hit) {
		if(characterController.collisionState.above) {
			velocity.y *= 0.7f;
			// A jumpTime of -1 makes Time.time - jumpTime at least 1, which is past the default
			// 0.2 s window, so hitting a ceiling ends the held-jump boost at once.
			jumpTime = -1;
		}

		// Wall sliding starts only in the air and only while the player holds toward the wall
		// being touched.
		if(!IsGrounded()) {
			if(characterController.collisionState.left && GameInputManager.GetInputDirection(InputDirection.Left)) {
				isSlidingWall = true;
				wallSlideDirection = -1;
			} else if(characterController.collisionState.right && GameInputManager.GetInputDirection(InputDirection.Right)) {
				isSlidingWall = true;
				wallSlideDirection = 1;
			}
		}

		// With canWallJump on, clinging to a wall refills every jump, so a wall jump is possible
		// even after all air jumps are used.
		if(characterController.collisionState.becameGroundedThisFrame || (canWallJump && isSlidingWall)) {
			//落地时重设跳跃
			jumpCount = 0;
		}

		// 落地时出现跳跃的灰尘粒子效果
		if(characterController.collisionState.becameGroundedThisFrame) {
			SpawnLandDust();
		}
	}

	protected override void Update () {
		//canControl为true，且玩家没受伤，且本场游戏正常的时候玩家可以操作
		//在此判断游戏中的主要逻辑：玩家左右移动
		bool control = canControl && !Player.instance.isHurt;
		// Once the game is no longer Started, input is ignored, but gravity, drag, animation and
		// the base update still run.
		if (GameManager.instance.gameState != GameState.Started) {
			control = false;
		}

		//玩家是否正在攻击
		bool isAttacking = false;

		//操作判断
		if(control && GameInputManager.GetButtonDown("Fire1")) {
			FireProjectile();
		}

		//根据是否在攻击改变游戏内的重力
		if(isAttacking) {
			gravity = originalGravity * gravityMultiplierWhileAttack;
		} else {
			gravity = originalGravity;
		}
		
		bool isRunning = false;
		//执行左右移动
		if(control) {
			if(GameInputManager.GetInputDirection(InputDirection.Left)) {
				isRunning = true;
				faceDirection = FaceDirection.Left;
			} else if(GameInputManager.GetInputDirection(InputDirection.Right)) {
				isRunning = true;
				faceDirection = FaceDirection.Right;
			}
		}
		
		if(isRunning) {
			//用GameTime.deltaTime忽略游戏暂停产生的影响
			float currentRunSpeed = IsGrounded()? runSpeed : inAirRunSpeed;
			if(isAttacking) {
				currentRunSpeed *= runSpeedMultiplierWhileAttack;
			}
			// Speed builds up frame by frame: with runSpeed 5 and a 0.02 s frame, velocity.x gains
			// 0.1 toward the facing side.
			velocity.x += (int)faceDirection * currentRunSpeed * GameTime.deltaTime;
		}

		//移动时取消阻力
		if(isRunning && !(isAttacking && IsGrounded())) {
			drag = 0f;
		} else {
			drag = originalDrag;
		}

		//玩家跳跃执行的代码判断
		if(control && GameInputManager.GetButtonDown("Jump") && jumpCount < maxJumpCount) {
			SpawnJumpDust();
			
			velocity.y = jumpSpeed;

			if(isSlidingWall) {
				// Pushes away from the wall: sliding on a right-hand wall (direction 1) gives
				// velocity.x = -150 with the default wallJumpSpeed.
				velocity.x = wallJumpSpeed * -wallSlideDirection;
			}

			jumpTime = Time.time;
			//跳跃的动画
			animator.Play("Jump");
			jumpCount++;
		}

		//在允许长按的时间内给玩家一个jump的加速度，实现长按效果
		if(Time.time - jumpTime < extendedJumpWindow && GameInputManager.GetButton("Jump")) {
			velocity.y += extendedJumpSpeed * GameTime.deltaTime;
		}

		//爬墙下滑时减速
		if(isSlidingWall && velocity.y < 0) {
			// Removes a share of the falling speed in proportion to wallDrag each frame, at most all
			// of it, so the fall never turns upward. Upward motion is never slowed here.
			velocity.y -= velocity.y * Mathf.Clamp01(wallDrag * GameTime.deltaTime);
			// With wallDrag 300, any frame longer than 1/300 s clamps the factor to 1, which
			// cancels all falling speed.
			SpawnWallDust();
		}

		
		if(!isAttacking) {
			if(IsGrounded()) {
				if(isRunning) {
					animator.Play("Run");
				} else {
					animator.Play("Idle");
				}
			} else {
				if(velocity.y > 0) {
					animator.Play("Jump");
				} else {
					animator.Play("Fall");
				}
			}
		}

		// Cleared every frame, so wall sliding ends unless the collision callback reports the wall
		// again while input is held.
		isSlidingWall = false;

		base.Update();
	}

	private void SpawnJumpDust() {
		Transform jumpDust = ObjectPool.Spawn(jumpDustPrefab);
		Vector3 jumpDustPosition = transform.position;
		jumpDustPosition.y = _collider2D.bounds.min.y;
		jumpDust.position = jumpDustPosition;
	}

	private void SpawnLandDust() {
		Transform landDust = ObjectPool.Spawn(landDustPrefab);
		Vector3 landDustPosition = transform.position;
		landDustPosition.y = _collider2D.bounds.min.y;
		landDust.position = landDustPosition;
	}

	private void SpawnWallDust() {
		if(Time.time - lastWallDustSpawnTime < wallDustSpawnInterval) {
			return;
		}
		lastWallDustSpawnTime = Time.time;

		Transform wallDust = ObjectPool.Spawn(wallDustPrefab);
		Vector3 wallDustPosition = transform.position;
		wallDustPosition.x = faceDirection == FaceDirection.Left ? _collider2D.bounds.min.x : _collider2D.bounds.max.x;

		Vector3 wallDustRotation = Vector3.zero;
		wallDustRotation.z = faceDirection == FaceDirection.Left? -90 : 90;

		wallDust.position = wallDustPosition;
		wallDust.eulerAngles = wallDustRotation;
	}

	//处理子弹的射击方向和角度，发射
	private void FireProjectile() {
		Projectile projectile = ObjectPool.Spawn(projectilePrefab);
		Vector3 firingPointPosition = new Vector3();
		Vector3 projectileDirection = new Vector3();

		// Up takes priority over Down, and Down fires only while airborne. Otherwise the shot goes
		// sideways, flipped by the face sign and rotated 180 degrees when facing left.
		if(GameInputManager.GetInputDirection(InputDirection.Up)) {
			firingPointPosition = projectileFiringPointUp.position;
			projectileDirection = projectileFiringPointUp.right;
			projectile.transform.localEulerAngles = new Vector3(0, 0, 90);
		} else if(GameInputManager.GetInputDirection(InputDirection.Down) && !characterController.isGrounded) {
			firingPointPosition = projectileFiringPointDown.position;
			projectileDirection = projectileFiringPointDown.right;
			projectile.transform.localEulerAngles = new Vector3(0, 0, -90);
		} else {
			firingPointPosition = projectileFiringPointSide.position;
			projectileDirection = projectileFiringPointSide.right * (int)faceDirection;
			projectile.transform.localEulerAngles = new Vector3(0, 0, faceDirection == FaceDirection.Left? 180 : 0);
		}

		Vector3 positionVariance = new Vector3();
		positionVariance.x = UnityEngine.Random.Range(-2f, 2f);
		positionVariance.y = UnityEngine.Random.Range(-2f, 2f);
		projectile.transform.position = firingPointPosition + positionVariance;
		projectileDirection.z = 0;
		// Only the direction is replaced; the speed comes from the magnitude of the prefab's
		// velocity.
		projectile.velocity = projectileDirection * projectile.velocity.magnitude;
		// Projectile ignores triggers whose tag matches its owner's, so the player's own shots
		// skip objects sharing the player's tag.
		projectile.owner = transform;
	}
}
