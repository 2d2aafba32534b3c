/*
 * Moves a platform back and forth along one axis, across range centred on its placed local
 * position, starting at the offset fraction along that span. Each frame, Move finds Entity objects
 * touching the top or bottom edge and shifts them by the platform's displacement. If a
 * CharacterController2D is present, the platform moves through it and the passengers follow the
 * actual distance moved; side hits also push other controllers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
[AddComponentMenu("Level Design/Moving Platform")]
public class MovingPlatform : MonoBehaviour 
{
	public enum Direction
	{
		Vertical,
		Horizontal
	}

	public Direction direction;
	public float range = 30.0f;
	public float speed = 10.0f;
	public float offset = 0.5f;

	Vector3 startPosition;

	Prime31.CharacterController2D characterController;

	List<Transform> passengers = new List<Transform>();

	void Awake()
	{
		characterController = GetComponent<Prime31.CharacterController2D>();
		
		if (characterController != null)
		{
			characterController.onControllerCollidedEvent += OnControllerCollidedEvent;
		}
		
		// The centre is recorded before repositioning, so the turn-around bounds stay centred on
		// the placed spot, not the offset spot.
		startPosition = transform.localPosition;
		
		var startLocalPosition = new Vector3();
		var endLocalPosition = new Vector3();
		
		if (direction == Direction.Vertical)
		{
			startLocalPosition = startPosition + Vector3.down * (range / 2.0f);
			endLocalPosition = startPosition + Vector3.up * (range / 2.0f);
		}
		else if (direction == Direction.Horizontal)
		{
			startLocalPosition = startPosition + Vector3.left * (range / 2.0f);
			endLocalPosition = startPosition + Vector3.right * (range / 2.0f);
		}

		// With range 30, offset 0.5 starts at the centre; offset 0 starts 15 units down or left.
		transform.localPosition = Vector3.Lerp(startLocalPosition, endLocalPosition, offset);
	}
	
	void OnControllerCollidedEvent(RaycastHit2D hit)
	{
		// we only care about collisions that impact the sides
		if (characterController.collisionState.left || characterController.collisionState.right)
		{
			var otherController = hit.collider.GetComponent<Prime31.CharacterController2D>();

			if (otherController != null)
			{
				otherController.move(characterController.velocity.normalized * Time.deltaTime);
			}
		}
	}

	int movDir = 1;

	void Update()
	{
		Vector2 movDirVec = new Vector2();
	
		if (direction == Direction.Vertical)
		{
			// Direction flips only after a bound is passed, so the platform can overshoot by up to
			// one frame's travel.
			if (movDir > 0)
			{
				if (transform.localPosition.y > startPosition.y + range / 2.0f)
				{
					movDir = -1;
				}
			}
			else if (movDir < 0)
			{
				if (transform.localPosition.y < startPosition.y - range / 2.0f)
				{
					movDir = 1;
				}
			}

			movDirVec = Vector2.up;
		}
		else if (direction == Direction.Horizontal)
		{
			if (movDir > 0)
			{
				if (transform.localPosition.x > startPosition.x + range / 2.0f)
				{
					movDir = -1;
				}
			}
			else if (movDir < 0)
			{
				if (transform.localPosition.x < startPosition.x - range / 2.0f)
				{
					movDir = 1;
				}
			}

			movDirVec = Vector2.right;
		}

		Move(movDirVec * movDir * speed * Time.deltaTime);
	}

	void Move(Vector3 delta)
	{
		passengers.Clear();

		var bounds = GetComponent<Collider2D>().bounds;
		int xCount = 10;

		for (int i = 0; i < xCount; i++)
		{
			Vector2 point = new Vector2();

			point.y = bounds.max.y + 0.01f;
			// Spreads ten points evenly from the left edge to the right edge inclusive, since i /
			// 9 runs from 0 to 1.
			point.x = Mathf.Lerp(bounds.min.x, bounds.max.x, i / (float)(xCount - 1));

			Debug.DrawRay(point, Vector3.up * 0.1f, Color.cyan);

			var hit = Physics2D.Raycast(point, Vector2.up, 0.1f);

			if (hit.collider != null && !passengers.Contains(hit.transform) &&
			    hit.collider.GetComponent<Entity>() != null)
			{
				passengers.Add(hit.transform);
			}
			
			point.y = bounds.min.y - 0.01f;
			point.x = Mathf.Lerp(bounds.min.x, bounds.max.x, i / (float)(xCount - 1));
			
			Debug.DrawRay(point, -Vector3.up * 0.1f, Color.cyan);
			
			hit = Physics2D.Raycast(point, -Vector2.up, 0.1f);
			
			if (hit.collider != null && !passengers.Contains(hit.transform) &&
			    hit.collider.GetComponent<Entity>() != null)
			{
				passengers.Add(hit.transform);
			}
		}

		if (characterController != null)
		{
			foreach (var transform in passengers)
			{
				// Passenger colliders are switched off so the controller's move is not blocked by
				// the bodies it carries.
				transform.GetComponent<Collider2D>().enabled = false;
			}

			Vector3 prevPosition = this.transform.position;
			characterController.move(delta);
			// The controller may stop short on a collision, so passengers follow the distance
			// actually moved.
			delta = this.transform.position - prevPosition;

			foreach (var transform in passengers)
			{
				transform.GetComponent<Collider2D>().enabled = true;
			}
		} else {
			transform.localPosition += delta;
		}

		foreach (var transform in passengers)
		{
			transform.position += delta;
		}
	}
}
