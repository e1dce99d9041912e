/*
 * Laser locked onto a target. Shoot casts along the origin's forward axis, stores where the ray
 * meets the target's own collider as an offset from the target's position, and calls DoDamage on
 * the target. From then on, DrawLaser draws straight to the target plus that offset each frame,
 * with no further raycast.
 */
using UnityEngine;

/// <summary>
/// The character lock on a position and the laser show the path
/// </summary>
public class LaserFollowBullet : LaserStraightBullet
{
	private Vector3 hitpointDisplacement = Vector3.zero;

	public override void Shoot (Transform _target, Transform _origin, float _damage, GameObject _source)
	{
		base.Shoot (_target, _origin, _damage, _source);
		// Stays zero when no hit belongs to the target, so the beam then ends at the target's
		// pivot.
		hitpointDisplacement = Vector3.zero;
		Ray ray = new Ray( _origin.position, origin.forward );
		
		RaycastHit[] hits = Physics.RaycastAll(ray);
		foreach(RaycastHit hit in hits)
		{
			if(hit.collider.transform == _target.transform)
			{
				hitpointDisplacement =  hit.point - target.position;
				break;
			}
		}
		
		DoDamage( target );
		DrawLaser();
	}
	
	protected override void DrawLaser()
	{
		Vector3 originPosition = origin.position;
		Vector3 targetPosition = Vector3.zero;
		
		if(target != null)
		{
			targetPosition = target.position + hitpointDisplacement;
		}
		else
		{
			targetPosition = this.targetPosition;
		}
		
		laserLine.SetPosition(0, originPosition);
		laserLine.SetPosition(1, targetPosition);
		
		instanitatedImpactParticlesTransform.position =  targetPosition;
		
		instanitatedImpactParticlesTransform.forward = (originPosition - targetPosition).normalized;
		
		instantiatedImpactParticles.Emit(3);
		instanitatedImpactParticlesTransform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
	}
}
