/*
 * Base for the weapons of the player, the enemies and the obstacles. A weapon goes IDLE -> LOADING
 * -> READY -> ACTIVE -> IDLE: Load starts a load of a random time within loadTime and shows the
 * loading effect; when it ends the weapon is READY and raises OnWeaponReady. Shoot fires a pooled
 * copy of the bullet from shootPoint (through BulletsManager) and keeps the weapon ACTIVE for the
 * bullet's active time, or for the time given to SetActiveTime; then it is IDLE again and raises
 * OnWeaponIdle. Shoot fires only when READY unless it is forced. Stop and Reset put the weapon back
 * to IDLE at once, ending its bullet and its loading effect, without raising events.
 */
using System;
using UnityEngine;

public abstract class WeaponAbstract : MonoBehaviour
{
	public enum WeaponStates
	{
		IDLE,
		LOADING,
		READY,
		ACTIVE
	}

	public BulletAbstract bullet;
	public Transform shootPoint;
	public float shootDamage;
	public MinMax loadTime = new MinMax();

	/// <summary>
	/// An effect object of this weapon, with a LoadingEffectAbstract, that shows the load. It is
	/// reused on every load: Initialize shows it and it hides itself when the load time is over.
	/// </summary>
	public GameObject loadingEffect;

	public event Action<WeaponAbstract> OnWeaponReady;
	public event Action<WeaponAbstract> OnWeaponIdle;

	private WeaponStates weaponState = WeaponStates.IDLE;

	/// <summary>
	/// Seconds left of the load while LOADING, or of the shot while ACTIVE.
	/// </summary>
	private float stateTimeLeft;

	/// <summary>
	/// The last bullet fired, ended by Stop while the weapon is still ACTIVE.
	/// </summary>
	private BulletAbstract currentBullet;

	#region Unity functions
	protected virtual void Update()
	{
		if (weaponState == WeaponStates.LOADING)
		{
			stateTimeLeft -= Time.deltaTime;
			if (stateTimeLeft <= 0f)
			{
				SetReady();
			}
		}
		else if (weaponState == WeaponStates.ACTIVE)
		{
			stateTimeLeft -= Time.deltaTime;
			if (stateTimeLeft <= 0f)
			{
				weaponState = WeaponStates.IDLE;
				currentBullet = null;
				if (OnWeaponIdle != null)
				{
					OnWeaponIdle(this);
				}
			}
		}
	}
	#endregion

	#region Weapon control
	/// <summary>
	/// Starts loading. With no load time the weapon is READY at once.
	/// </summary>
	public void Load()
	{
		weaponState = WeaponStates.LOADING;
		stateTimeLeft = loadTime.SetWithRandomValue();

		if (stateTimeLeft <= 0f)
		{
			SetReady();
			return;
		}

		if (loadingEffect != null)
		{
			loadingEffect.GetComponent<LoadingEffectAbstract>().Initialize(this, stateTimeLeft);
		}
	}

	/// <summary>
	/// Fires at a target transform. Returns the bullet, or null when the weapon is not READY and
	/// _force is not set.
	/// </summary>
	public BulletAbstract Shoot(Transform _target, GameObject _shooter, bool _force)
	{
		if (!CanShoot(_force))
		{
			return null;
		}
		return StartShot(BulletsManager.Instance.SpawnBullet(bullet, _target, shootPoint, shootDamage, _shooter));
	}

	/// <summary>
	/// Fires at a point. Returns the bullet, or null when the weapon is not READY and _force is not
	/// set.
	/// </summary>
	public BulletAbstract Shoot(Vector3 _target, GameObject _shooter, bool _force)
	{
		if (!CanShoot(_force))
		{
			return null;
		}
		return StartShot(BulletsManager.Instance.SpawnBullet(bullet, _target, shootPoint, shootDamage, _shooter));
	}

	/// <summary>
	/// Sets how long the current shot stays ACTIVE, counted from now, and lets a laser bullet last
	/// as long.
	/// </summary>
	public void SetActiveTime(float _activeTime)
	{
		stateTimeLeft = _activeTime;

		LaserStraightBullet laser = currentBullet as LaserStraightBullet;
		if (laser != null)
		{
			laser.SetActiveTime(_activeTime);
		}
	}

	public void Stop()
	{
		if (weaponState == WeaponStates.ACTIVE && currentBullet != null)
		{
			currentBullet.Stop();
		}
		if (weaponState == WeaponStates.LOADING && loadingEffect != null)
		{
			loadingEffect.SetActive(false);
		}

		currentBullet = null;
		stateTimeLeft = 0f;
		weaponState = WeaponStates.IDLE;
	}

	public void Reset()
	{
		Stop();
	}
	#endregion

	#region State
	public bool IsActive()
	{
		return weaponState == WeaponStates.ACTIVE;
	}

	public bool IsReady()
	{
		return weaponState == WeaponStates.READY;
	}

	public WeaponStates GetWeaponState()
	{
		return weaponState;
	}
	#endregion

	#region Helpers
	private bool CanShoot(bool _force)
	{
		return _force || weaponState == WeaponStates.READY;
	}

	private BulletAbstract StartShot(BulletAbstract _bullet)
	{
		// A forced shot during a load ends the load and its effect.
		if (weaponState == WeaponStates.LOADING && loadingEffect != null)
		{
			loadingEffect.SetActive(false);
		}

		currentBullet = _bullet;
		stateTimeLeft = bullet.activeTime;
		weaponState = WeaponStates.ACTIVE;
		return currentBullet;
	}

	private void SetReady()
	{
		weaponState = WeaponStates.READY;
		if (OnWeaponReady != null)
		{
			OnWeaponReady(this);
		}
	}
	#endregion
}
