/*
 * Disables the listed behaviours when the shared quality tier is at or above deactivateOn (with
 * higherThan set) or at or below it (with higherThan clear). The check runs at Awake and on every
 * quality change.
 */
using UnityEngine;

public class QualitySettingsDeactivateComponent : MonoBehaviour 
{

	public QualitySettingsConfigurator.Quality deactivateOn;
	public bool higherThan;
	public Behaviour[] componentsToDeactivate;

	private QualitySettingsConfigurator qualitySettingConfigurator;

	void Awake () 
	{
		qualitySettingConfigurator = QualitySettingsConfigurator.Instance;
		ChangeQuality();
	}

	void OnEnable ()
	{
		qualitySettingConfigurator.onQualityChange += QualitySettingChanged;
	}

	void OnDisable ()
	{
		qualitySettingConfigurator.onQualityChange -= QualitySettingChanged;
	}

	void ChangeQuality ()
	{
		// Comparisons use enum values, so Medium < AndroidHigh < High. This code only disables; a
		// later change that no longer matches leaves the behaviours disabled.
		if(higherThan)
		{
			if(QualitySettingsConfigurator.Instance.currentQualitySetting >= deactivateOn)
			{
				foreach(Behaviour b in componentsToDeactivate)
				{
					b.enabled = false;
				}
			}
		}
		else
		{
			if(QualitySettingsConfigurator.Instance.currentQualitySetting <= deactivateOn)
			{
				foreach(Behaviour b in componentsToDeactivate)
				{
					b.enabled = false;
				}
			}
		}
	}

	void QualitySettingChanged ()
	{
		ChangeQuality();
	}
}
