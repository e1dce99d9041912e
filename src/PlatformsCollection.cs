/*
 * Serializable asset that holds an array of publishing platform definitions.
 */
using UnityEngine;

public class PlatformsCollection : ScriptableObject {

	public MarketingScreenshots.PublishingPlatform [] platforms;




}
