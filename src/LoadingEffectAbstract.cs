using UnityEngine;

/// <summary>
/// Base for the effects a weapon shows while it loads. The weapon calls Initialize with the load
/// time each time it starts loading; the effect runs for that duration and hides itself.
/// </summary>
public abstract class LoadingEffectAbstract : MonoBehaviour
{
	/// <summary>
	/// Seconds the current load lasts.
	/// </summary>
	protected float duration;

	/// <summary>
	/// Seconds the effect has run so far.
	/// </summary>
	protected float currentDuration;

	public abstract void Initialize(WeaponAbstract _sourceWeapon, float _duration);
}
