/*
 * Abstract score keyed by an enum value. Subclasses turn a raw value into points and a medal. The
 * base tracks the running value and a positive multiplier, and keeps the original value's points
 * and medal for record checks. Every AddOrSubstractValue call raises OnScoreChange.
 */
using UnityEngine;

/// <summary>
/// Use this class to create scores
/// </summary>
public abstract class BravoScore<E> where E: struct, System.IConvertible, System.IComparable, System.IFormattable {
	#region PUBLIC_MEMBERS
	public enum MeasureTypeEnum { TIME = 0, DISTANCE, UNIT, NONE }
	public enum MedalTypes { GOLD = 0, SILVER , BRONZE, NONE}
	
	public delegate void ScoreChangeHandler(BravoScore<E> _bravoScore);
	public event ScoreChangeHandler OnScoreChange;
	
	public E ScoreType { get; private set; }
	public MeasureTypeEnum MeasureType { get; private set; }
	
    public float Value { get; private set; }
    public float OriginalValue { get; private set; }
	public int OriginalPoints { get; private set; }
    public int Multiplier { get; private set; }
	public bool HighestIsBetter { get; private set; }
	public MedalTypes OriginalMedal { get; private set; }
	#endregion
	
	#region PUBLIC_METHODS
	/// <summary>
	/// Chains with zero points, then computes points from the original value through the subclass's
	/// CalculateScorePoints.
	/// </summary>
	public BravoScore (E _type, MeasureTypeEnum _measureType, float _originalValue, bool _highestIsBetter) : this (_type, _measureType, _originalValue, 0, _highestIsBetter) {
		OriginalPoints = CalculateScorePoints(_originalValue);
	}

	public BravoScore (E _type, MeasureTypeEnum _measureType, float _originalValue, int _originalPoints, bool _highestIsBetter) {
		// Generic constraints cannot require an enum here, so the check happens at run time and
		// throws ArgumentException.
		if (!(typeof(E).IsEnum)) {
			throw new System.ArgumentException("E must be an enumerated type");
		}
		
		ScoreType = _type;
		MeasureType = _measureType;
		
		OriginalValue = _originalValue;
		OriginalPoints = _originalPoints;
		Value = 0;
		
		Multiplier = 1;
		
		HighestIsBetter = _highestIsBetter;
		// GetMedal is abstract, so the subclass override runs before the subclass constructor body
		// has run.
		OriginalMedal = GetMedal(OriginalValue);
    }

	protected abstract int CalculateScorePoints(float _value);
	
	public abstract MedalTypes GetMedal(float _value);
	
	public void SetMultiplier(int _multiplier) {
		if (_multiplier <= 0) {
			Debug.LogError("Multiplier can not be <= 0");
			return;
		}
		
		Multiplier = _multiplier;
	}
	
	public bool IsNewRecord(bool _affectMultiplier=false) {
		bool isNewRecord		= false;
		int originalPoints 		= OriginalPoints;
		int currentPoints 		= GetPoints(_affectMultiplier);
		
		// Only strictly higher points count as a record, and the original points are never
		// multiplied. For example, original 100 against 50 points with multiplier 2 and
		// _affectMultiplier true gives 100, which is not a record.
		isNewRecord = currentPoints > originalPoints;
			
		return isNewRecord;
	}

	#region GETTERS AND SETTERS
	public void AddOrSubstractValue(float _quantity) {
		Value += _quantity;
		
		if (OnScoreChange != null) {
			OnScoreChange(this);
		}
	}

    public int GetPoints(bool _affectMultiplier)
    {
		int points = CalculateScorePoints(Value);
		
		if (_affectMultiplier) {
            points *= Multiplier;
		}
		
        return points;
    }

    public override string ToString()
    {
        return string.Format("[BravoScore: ScoreType={0}, Value={1}, Points={2}, Multiplier=x{3}]", ScoreType, Value, CalculateScorePoints(Value), Multiplier);
    }
	
    public string GetKey()
    {
        return ScoreType.ToString();
    }
	
	public MedalTypes GetCurrentMedal() {
		return GetMedal(Value);
	}
	
	#endregion
	#endregion
}
