/*
 * Converts between experience and rank: experience divided by maxExperienceToMaxLevel is the time
 * fed to experienceCurve, whose value is scaled by topLevel, while invertedExperienceCurve, built
 * in Awake by swapping each key's time and value, maps a level back to experience.
 * GetLevelProgress needs both curves and so needs Awake to have run.
 */
using UnityEngine;

public class ExperienceModule : MonoBehaviour {

	public float topLevel = 100;

	public AnimationCurve experienceCurve;
	public float maxExperienceToMaxLevel = 100f;
	public int levelToCheck;
	public bool minLevelReturnsOne;

	public AnimationCurve invertedExperienceCurve;

	private void Awake() {
		foreach(Keyframe keyframe in experienceCurve.keys){
			// The slope of an inverse is the reciprocal slope, so each tangent becomes 1/tangent;
			// a zero tangent turns into infinity.
			Keyframe invertedKeyframe = new Keyframe( keyframe.value, keyframe.time, 1/keyframe.inTangent, 1/keyframe.outTangent);
			invertedExperienceCurve.AddKey (invertedKeyframe);
		}
	}

	public float GetLevelExp(float _levelToCheck) {
		float invertedCurveTime = invertedExperienceCurve.Evaluate (_levelToCheck / topLevel);
		return Mathf.Clamp(invertedCurveTime * maxExperienceToMaxLevel, 0, maxExperienceToMaxLevel);
	}

	public float GetRank(float _experience) {
		float time = _experience / maxExperienceToMaxLevel;
		float rank = experienceCurve.Evaluate (time) * topLevel;
		if(minLevelReturnsOne){
			return Mathf.Clamp(rank, 1, topLevel);
		}
		return Mathf.Clamp(rank, 0, topLevel);
	}

	public float GetRankNumber (float _experience){
		return Mathf.Floor (GetRank (_experience));
	}

	private float GetRoundedRank (float _experience){
		float time = _experience / maxExperienceToMaxLevel;
		float rank = experienceCurve.Evaluate (time) * topLevel;
		return Mathf.Clamp(Mathf.Floor(rank), 0, topLevel);
	}

	public float GetLevelProgress (float _experience){
		float rankRounded = GetRoundedRank (_experience);
		// No next level exists at the top, so -1 marks a maxed rank.
		if(rankRounded == topLevel){
			return -1f;
		}

		float currentLevelTotalExp = GetLevelExp (rankRounded);
		float nextLevelTotalExp = GetLevelExp (rankRounded + 1);

		// With level 3 starting at 30 experience and level 4 at 40, 35 experience yields 0.5.
		float levelProgress = (_experience - currentLevelTotalExp) / (nextLevelTotalExp - currentLevelTotalExp);
		return levelProgress;
	}

	private float CheckGlobalGameplayTimeForLevel (int _level, float _xpPerMinute){
		// Experience divided by experience per minute gives minutes; dividing by 60 gives hours.
		return GetLevelExp(_level) / _xpPerMinute / 60;
	}

	private float CheckGameplayTimeSiceTheLastLevel (int _level, float _xpPerMinute){
		int lastLevel = Mathf.Clamp (_level - 1, 0, int.MaxValue);

		var totalExpToGetOnThisLevel = GetLevelExp (_level);
		var totalExpOnLastLevel = GetLevelExp (lastLevel);

		return (totalExpToGetOnThisLevel - totalExpOnLastLevel) / _xpPerMinute / 60;
	}
}
