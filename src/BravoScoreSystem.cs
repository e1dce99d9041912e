using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bravo score system is a class which stores BravoScore objects.
/// It can be extended asigning BravoScore enumarated type to T and the scores type
/// </summary>
public class BravoScoreSystem<T> : MonoBehaviour where T : struct, System.IConvertible, System.IComparable, System.IFormattable {
	#region PROTECTED_MEMBERS
    /// <summary>
    /// Scores are keyed by the enum name returned by GetKey.
    /// </summary>
    protected Dictionary<string, BravoScore<T>> scores = new Dictionary<string, BravoScore<T>>();
	#endregion
	
	#region PUBLIC_METHODS
	/// <summary>
	/// Adds a new score to the collection. Scores must be identified with a value of the BravoScore<ScoreEnum> enumerated.type.
	/// </summary>
	public BravoScore<T> AddScore(BravoScore<T> _newScore) {
		// A duplicate key is logged and not stored, yet the new score is still returned to the
		// caller.
		if (!scores.ContainsKey(_newScore.GetKey())) { 
	        scores.Add(_newScore.ScoreType.ToString(), _newScore);
		} else {
			Debug.LogError(string.Format("You are triying to add a new score: {0} but this score already exist in scores collection.", _newScore));
		}
		
        return _newScore;
    }

    public BravoScore<T> GetScore(T _type)
    {
        if (scores.ContainsKey(_type.ToString()))
        {
            return scores[_type.ToString()];
        }
        Debug.LogError(string.Format("You are triying to get a score: {0} that doesn't exist, add first to score system.", _type));
        // A missing score is logged and returns null; callers must check it.
        return null;
    }

    public void ResetScores()
    {
        scores.Clear();
    }

    public Dictionary<string, BravoScore<T>> GetScores()
    {
        return scores;
    }
	#endregion
}
