/*
 * Deactivates its own GameObject when the quality tier is at or above deactivateOn (with
 * higherThan set) or at or below it (with higherThan clear). The check runs at Awake and on each
 * quality change.
 */
using UnityEngine;

public class QualitySettingsDeactivateObject : MonoBehaviour 
{

	public QualitySettingsConfigurator.Quality deactivateOn;
	public bool higherThan;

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

	void QualitySettingChanged ()
	{
		ChangeQuality();
	}

	void ChangeQuality ()
	{
		if(higherThan)
		{
			if(QualitySettingsConfigurator.Instance.currentQualitySetting >= deactivateOn)
			{
				// Deactivating triggers OnDisable, which unsubscribes, so no further quality
				// changes reach this object until it is activated again.
				gameObject.SetActive(false);
			}
		}
		else
		{
			if(QualitySettingsConfigurator.Instance.currentQualitySetting <= deactivateOn)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
