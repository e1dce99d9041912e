/*
 * Surprise obstacle that fires a track laser. RandomInitialization stops the weapon, starts a load
 * after delay seconds, sets the loading effect's distance and fixes the load time at loadTime.
 * While the component is enabled, each idle event starts a new load. Each ready event shoots
 * toward a point distance ahead, limits the beam to that distance and sets the active time.
 */
using UnityEngine;
using System.Collections;

public class TracklaserObstacle : SurpriseObstacle
{
	public WeaponAbstract laserWeapon1;
	public float delay;
	public float distance;
	public float activeTime;
	public float loadTime;
	public float triggerDistance;
	public SurpriseTrigger surpriseTrigger;
	
	private void Awake()
	{
	}

	public override void RandomInitialization()
	{
		laserWeapon1.Stop();
		StartCoroutine(DelayedLoad(laserWeapon1, delay));
		
		laserWeapon1.loadingEffect.GetComponent<TrackLaserLoadingEffect>().effectDistance = distance;
		
		// Setting min, max and current to the same value makes every load last exactly loadTime.
		laserWeapon1.loadTime.max = loadTime;
		laserWeapon1.loadTime.min = loadTime;
		laserWeapon1.loadTime.currentValue = loadTime;
	}

	public override void Reset()
	{
		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;
	}
	
	void OnEnable()
	{
		laserWeapon1.OnWeaponIdle += WeaponIdleHandler;
		laserWeapon1.OnWeaponReady += WeaponReadyHandler;
	}
	
	void OnDisable()
	{
		laserWeapon1.OnWeaponIdle -= WeaponIdleHandler;
		laserWeapon1.OnWeaponReady -= WeaponReadyHandler;

		// Stopping after unsubscribing leaves no handler that could start another load.
		laserWeapon1.Stop();
	}
	
	private void WeaponIdleHandler (WeaponAbstract _weapon)
	{
		_weapon.Load();
	}
	
	private void WeaponReadyHandler (WeaponAbstract _weapon)
	{
		BulletAbstract bullet = _weapon.Shoot(_weapon.shootPoint.position + (_weapon.shootPoint.forward * distance), gameObject, false);
		
		//Set the distance for the laser
		if (bullet != null)
		{
			bullet.GetComponent<LaserStraightBullet>().maxDistance = distance;
		}
		
		_weapon.SetActiveTime(activeTime);
	}

	private IEnumerator DelayedLoad(WeaponAbstract _weapon, float _delay)
	{
		if (_weapon != null)
		{		
			yield return new WaitForSeconds(_delay);
			
			_weapon.Load();
		}
	}
}
