using UnityEngine;
using Prime31;

/// <summary>
/// Moves an entity through its character controller: gravity, horizontal drag and added forces act
/// on velocity every frame.
/// </summary>
[RequireComponent(typeof(CharacterController2D))]
public class EntityController : MonoBehaviour
{
	public Vector3 velocity;
	public float gravity = -1000f;
	public float drag = 10f;
	public FaceDirection faceDirection = FaceDirection.Right;

	CharacterController2D _characterController;

	/// <summary>
	/// Looked up on first use, so it is ready inside a subclass's own Awake.
	/// </summary>
	protected CharacterController2D characterController
	{
		get
		{
			if (_characterController == null)
			{
				_characterController = GetComponent<CharacterController2D>();
			}
			return _characterController;
		}
	}

	public bool IsGrounded()
	{
		return characterController.isGrounded;
	}

	public void AddForce(Vector3 force)
	{
		velocity += force;
	}

	protected virtual void Update()
	{
		float deltaTime = GameTime.deltaTime;

		// A negative x scale turns the entity to face left, keeping its size.
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Abs(scale.x) * (int)faceDirection;
		transform.localScale = scale;

		velocity.y += gravity * deltaTime;
		velocity.x -= velocity.x * Mathf.Clamp01(drag * deltaTime);

		characterController.move(velocity * deltaTime);

		// Ground stops the fall and a wall stops the run into it, so neither keeps building speed.
		if (characterController.collisionState.below && velocity.y < 0)
		{
			velocity.y = 0;
		}
		if ((characterController.collisionState.left && velocity.x < 0) || (characterController.collisionState.right && velocity.x > 0))
		{
			velocity.x = 0;
		}
	}
}
