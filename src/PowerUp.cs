/*
 * Power-up pickup. On touching the player it plays its sound, shows a pooled particle at its
 * position and deactivates itself. It then logs analytics with its type and the player's rank and
 * applies its effect by type, adding to mission counters.
 */
using UnityEngine;

public class PowerUp : AbstractItem {


	/// <summary>
	/// The type of the power up.
	/// </summary>
	public POWERUP_TYPE type;
	public AudioClip pickupSound;



	public GameObject pickupParticle;



	//-----------------------------------------------------
	#region PowerUp class implementation
	/// <summary>
	/// The type of the power up.
	/// </summary>
	public enum POWERUP_TYPE {
		/// <summary>
		/// Explicit values keep each type's number fixed if entries are reordered.
		/// </summary>
		Magnetic		= 0,
		AutoArmorRefill	= 1,
		AutoShieldRefill		= 2,
		AutoShootRefill		= 3,

		Jetpack				= 4,

		ScoreMultiplier		= 5
	}
	#endregion
	
		//-----------------------------------------------------
	void Awake() {
		// The particle prefab is registered in Awake so its pool exists when a pickup happens.
		PoolManager.Instance.Register(pickupParticle);
	}
	
	//---------------------------------------------------
	void OnTriggerEnter(Collider _collider) {
		// Nothing here marks the power-up as taken. Deactivating it below is what stops it from
		// triggering twice.
		if (_collider.CompareTag("Player")) {
			SoundManager.Instance.Play2DSound(pickupSound);
			
			GameObject e = PoolManager.Instance.GetPool(pickupParticle).GetElement().gameObject;
			
			e.transform.position = transform.position;
			// The pooled particle takes the prefab's rotation, not the power-up's.
			e.transform.rotation = pickupParticle.transform.rotation;
			
			e.SetActive(true);
			
			// Advances the system by a tiny step, restarting it, before playing, so a reused
			// pooled element starts fresh.
			e.particleSystem.Simulate(0.005f,true);
			e.particleSystem.Play();
		
			gameObject.SetActive(false);
			
			BravoAnalytics.Instance.LogGAEvent("Powerup:Type:"+type);
			BravoAnalytics.Instance.LogGAEvent("Powerup:Rank",Blackboard.Instance.GetPlayerRank());
			
			BravoAnalytics.Instance.LogRelationalEvent("Powerup", new System.Collections.Generic.Dictionary<string, string>() {
									{"Type", type.ToString()}
								}, new System.Collections.Generic.Dictionary<string, float>() {
									{"Rank", Blackboard.Instance.GetPlayerRank()}
								});
			
			// Each type besides ScoreMultiplier gives the player its effect and adds 1 to both a
			// per-run and an accumulative mission counter. ScoreMultiplier only updates the
			// in-game XP multiplier.
			switch (type) {
				case POWERUP_TYPE.Magnetic:
					_collider.GetComponent<RunbotPlayer>().ConfigMagneticObjectPicked(true);
					
					BravoMissionManager.Instance.IncreaseValue("COLLECT_MAGNETIC",1);
					BravoMissionManager.Instance.IncreaseValue("COLLECT_MAGNETIC_ACCUMULATIVE",1);
					break;
				case POWERUP_TYPE.Jetpack:
					_collider.GetComponent<RunbotPlayer>().ForceFly(false);

					BravoMissionManager.Instance.IncreaseValue("COLLECT_JETPACK",1);
					BravoMissionManager.Instance.IncreaseValue("COLLECT_JETPACK_ACCUMULATIVE",1);
					break;
				case POWERUP_TYPE.AutoArmorRefill:
					_collider.GetComponent<RunbotPlayer>().UpdateAutoArmor (1);

					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOARMOR",1);
					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOARMOR_ACCUMULATIVE",1);
					break;
				case POWERUP_TYPE.AutoShootRefill:
					_collider.GetComponent<RunbotPlayer>().UpdateAutoShoot(1);
					
					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOMISSILES",1);
					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOMISSILES_ACCUMULATIVE",1);
					break;
				case POWERUP_TYPE.AutoShieldRefill:
					_collider.GetComponent<RunbotPlayer>().UpdateAutoShield (1);
					
					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOSHIELD",1);
					BravoMissionManager.Instance.IncreaseValue("COLLECT_AUTOSHIELD_ACCUMULATIVE",1);
					break;
				case POWERUP_TYPE.ScoreMultiplier:
					GameMode.Instance.UpdateInGameMuliplierXp();
					break;
			}
		}
	}
	
	//-----------------------------------------------------
	public override void Initialize(string _module) {
		currentModule			 = _module;
		// As in PowerItem, each call raises the object another unit.
		transform.position		+= Vector3.up*1;
		
		gameObject.SetActive(true);
	}
}
