/*
 * Serializable float range with a current value that can be clamped into it, set by percentage, or
 * picked at random.
 */
using UnityEngine;

[System.Serializable]
public class MinMax {
    public float min;
    public float max;
    [HideInInspector] public float currentValue;

    public MinMax() {
        // Runs before any field is assigned, so min is still 0 here and currentValue starts at 0,
        // not at a min set later.
        currentValue = this.min;
    }

    public void SetValue(float _newValue) {
        this.currentValue = Mathf.Clamp(_newValue, min, max);
    }

    /// <summary>
    /// Clamps the fraction to 0..1 and interpolates: with min 10 and max 20, 0.5 gives 15.
    /// </summary>
    public float SetPercentage(float _percentage) {
        _percentage = Mathf.Clamp(_percentage, 0f, 1f);
        currentValue = min + _percentage * (max - min);
        return currentValue;
    }

    public float GetPercentage() {
        // Divides by max alone, not by the range: min 10, max 20 and value 15 give 0.75, and a max
        // of 0 gives an infinite or NaN result.
        return currentValue / max;
    }

    public float SetWithRandomValue() {
        SetValue(Random.Range(min, max));
        return currentValue;
    }

    public int SetWithRandomValueInt() {
        // The int overload of Random.Range excludes its upper bound, so min 1 and max 5 yield 1 to
        // 4, while the float version above can return max.
        SetValue(Random.Range((int)min, (int)max));
        return (int)currentValue;
    }

    public override string ToString() {
        return string.Format("[MinMax: Value={0}]", currentValue);
    }
}
