// A track laser's weapon loads, becomes ready, fires its laser at the point ahead, goes idle when
// the shot ends and loads again.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WeaponTests : GameTest
{
	[Fact]
	public void ATrackLaserLoadsFiresAtItsTargetAndReloads()
	{
		GameObject impact = Make("Impact", go => go.AddComponent<ParticleSystem>());
		impact.SetActive(false);
		GameObject bulletPrefab = Make("LaserBullet", go => {
			LaserStraightBullet b = go.AddComponent<LaserStraightBullet>();
			b.laserLine = go.AddComponent<LineRenderer>();
			b.impactParticles = impact.particleSystem;
			b.activeTime = 5f;
		});
		bulletPrefab.SetActive(false);
		// The laser bullet prefab is the only entry the manager gets to choose from.
		Make("BulletsManager", go => go.AddComponent<BulletsManager>().availibleBullets = new BulletAbstract[] { bulletPrefab.GetComponent<BulletAbstract>() });

		LaserWeapon weapon = null;
		TracklaserObstacle obstacle = Make("TrackLaser", go => {
			go.transform.position = new Vector3(0, 0, 20);
			GameObject gun = new GameObject("Gun");
			gun.transform.parent = go.transform;
			// The gun sits one unit above the obstacle at z 20, so its shoot point is at (0, 1,
			// 20), the laser's start asserted below.
			gun.transform.localPosition = Vector3.up;
			weapon = gun.AddComponent<LaserWeapon>();
			weapon.bullet = bulletPrefab.GetComponent<BulletAbstract>();
			weapon.shootPoint = gun.transform;
			GameObject effect = new GameObject("LoadingEffect");
			effect.transform.parent = gun.transform;
			effect.AddComponent<TrackLaserLoadingEffect>().laserPath = effect.AddComponent<LineRenderer>();
			effect.SetActive(false);
			weapon.loadingEffect = effect;
			TracklaserObstacle t = go.AddComponent<TracklaserObstacle>();
			t.laserWeapon1 = weapon;
			t.delay = 0.5f; t.loadTime = 1f; t.activeTime = 2f; t.distance = 8f;
		}).GetComponent<TracklaserObstacle>();

		obstacle.RandomInitialization();
		List<WeaponAbstract.WeaponStates> states = new List<WeaponAbstract.WeaponStates>();
		LaserStraightBullet fired = null;
		for (int i = 0; i < 150; i++) {
			Loop.Step(Frame);
			// A state is added only when it differs from the last one recorded, so the list holds
			// the sequence of transitions rather than one entry per frame.
			if (states.Count == 0 || states[states.Count - 1] != weapon.GetWeaponState()) states.Add(weapon.GetWeaponState());
			// FindObjectOfType skips inactive objects, so the deactivated prefab is never found;
			// only an active bullet in the scene is captured.
			if (fired == null) fired = Object.FindObjectOfType<LaserStraightBullet>();
			if (i == 20) Assert.True(weapon.loadingEffect.activeSelf && weapon.GetWeaponState() == WeaponAbstract.WeaponStates.LOADING);
		}

		// The weapon starts idle, then completes two load-and-fire cycles within the 150 frames,
		// ending active.
		Assert.Equal(new[] { WeaponAbstract.WeaponStates.IDLE, WeaponAbstract.WeaponStates.LOADING, WeaponAbstract.WeaponStates.ACTIVE,
			WeaponAbstract.WeaponStates.LOADING, WeaponAbstract.WeaponStates.ACTIVE }, states);
		Assert.NotNull(fired);
		Assert.Equal(8f, fired.maxDistance);
		LineRenderer line = fired.laserLine;
		Assert.Equal(new Vector3(0, 1, 20), line.GetPosition(0));
		// The laser ends 8 units (the obstacle's distance) along z from its start: 20 + 8 = 28.
		Assert.Equal(new Vector3(0, 1, 28), line.GetPosition(1));
	}
}
