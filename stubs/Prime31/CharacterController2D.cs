// Stand-in for the outside character controller library (Prime31.CharacterController2D): moves the
// object by a delta but stops it at solid 2D colliders found by rays from its box collider's sides,
// and reports the collision state, the grounded flag, the velocity and each hit.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	[RequireComponent(typeof(BoxCollider2D), typeof(Rigidbody2D))]
	public class CharacterController2D : MonoBehaviour
	{
		public class CharacterCollisionState2D
		{
			public bool right, left, above, below, becameGroundedThisFrame, wasGroundedLastFrame;

			public void reset() => right = left = above = below = becameGroundedThisFrame = false;
		}

		const int RaysPerSide = 4;

		/// <summary>Gap kept between the box and what it stands on or touches.</summary>
		public float skinWidth = 0.02f;

		public event Action<RaycastHit2D> onControllerCollidedEvent;

		[NonSerialized] public CharacterCollisionState2D collisionState = new CharacterCollisionState2D();
		[NonSerialized] public Vector3 velocity;

		public bool isGrounded => collisionState.below;

		BoxCollider2D box;

		void Awake()
		{
			box = GetComponent<BoxCollider2D>();
			GetComponent<Rigidbody2D>().isKinematic = true;
		}

		/// <summary>Moves across first, then up or down; triggers do not stop it.</summary>
		public void move(Vector3 deltaMovement)
		{
			collisionState.wasGroundedLastFrame = collisionState.below;
			collisionState.reset();
			var hits = new List<RaycastHit2D>();
			if (box == null) box = GetComponent<BoxCollider2D>();

			for (int axis = 0; axis < 2; axis++)
			{
				float delta = deltaMovement[axis];
				if (delta == 0) continue;
				Bounds b = box.bounds;
				int across = 1 - axis;
				float sign = Mathf.Sign(delta), distance = Mathf.Abs(delta) + skinWidth;
				RaycastHit2D nearest = new RaycastHit2D();
				for (int i = 0; i < RaysPerSide; i++)
				{
					var origin = b.center;
					origin[axis] = sign > 0 ? b.max[axis] - skinWidth : b.min[axis] + skinWidth;
					origin[across] = Mathf.Lerp(b.min[across] + skinWidth, b.max[across] - skinWidth, i / (RaysPerSide - 1f));
					var direction = Vector3.zero;
					direction[axis] = sign;
					var hit = Physics2D.Cast(origin, direction, distance, Physics2D.DefaultRaycastLayers, 0, box, false);
					if (hit && (!nearest || hit.distance < nearest.distance)) nearest = hit;
				}
				if (nearest)
				{
					deltaMovement[axis] = sign * Mathf.Max(nearest.distance - skinWidth, 0);
					if (axis == 0) { collisionState.right = sign > 0; collisionState.left = sign < 0; }
					else { collisionState.above = sign > 0; collisionState.below = sign < 0; }
					hits.Add(nearest);
				}
				var step = Vector3.zero;
				step[axis] = deltaMovement[axis];
				transform.position += step;
			}

			if (Time.deltaTime > 0) velocity = deltaMovement / Time.deltaTime;
			collisionState.becameGroundedThisFrame = collisionState.below && !collisionState.wasGroundedLastFrame;
			foreach (var hit in hits) onControllerCollidedEvent?.Invoke(hit);
		}
	}
}
