/*
 * Adds a landing point to the base bullet. Once the bullet has travelled farther from its start
 * than the start-to-target distance, it calls OnTriggerEnter(null), which subclasses use as the
 * impact.
 */
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Humanoid;
using CALRALIO.Modules;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.GameObjectTypes;
using UnityEngine;

namespace CALRALIO.Bullets
{
	public class FallBullet : BulletController
	{
		protected Vector3 targetPosition;

		protected int radius;

		private float totalDist;

		private Vector3 startPosition;

		protected override void UpdateInherit()
		{
		}

		/// <summary>
		/// With start (0,10,0) and target (0,0,0), totalDist is 10, and the impact fires on the
		/// first physics step the bullet is more than 10 from its start. Inactive pooled bullets
		/// are skipped. SetTargetPosition must be called first, because a zero totalDist fires on
		/// any movement.
		/// </summary>
		protected override void FixedUpdateInherit()
		{
			if (!PoolIfObjectActive())
			{
				return;
			}

			float distance = Vector3.Distance(this.GetTransform().position, this.startPosition);

			if (distance > this.totalDist)
			{
                this.OnTriggerEnter(null);
			}
		}

		protected override void OnTriggerEnter(Collider other)
		{
		}

		public FallBullet SetTargetPosition(Vector3 targetPosition, Vector3 startPosition)
		{
			this.targetPosition = targetPosition;
			this.startPosition  = startPosition;
			this.totalDist      = Vector3.Distance(this.startPosition, this.targetPosition);
			return this;
		}

		protected override void PauseInherit()
		{
		}

		protected override void ResumeInherit()
		{
		}

		public Vector3 GetTargetPosition()
		{
			return this.targetPosition;
		}

		/// <summary>
		/// FallBulletFire compares radius against squared distances, so it holds a squared radius.
		/// </summary>
		public int GetSqrRadius()
		{
			return this.radius;
		}

		public FallBullet SetSqrRadius(int value)
		{
			this.radius = value;
			return this;
		}
	}
}
