/*
 * Holds one grid cell of an obstacle preset: an optional obstacle prefab, a lane index and two
 * small tables of named Vector3 and float values that later configure that obstacle's fields. Each
 * table has six slots and stores values by name. A zero value stands for absence: writing zero
 * removes an entry, and reading a missing name gives zero. A cell's world position is not stored
 * but derived on demand from its Column and Module. Copy writes another cell's entries into this
 * cell's existing arrays.
 */
using System;
using UnityEngine;
[System.Serializable]
public class Cell
{
    /// <summary>
    /// Named Vector3 entry; a slot that is null or has an empty name counts as free.
    /// </summary>
    [System.Serializable]
    public class CellVector3Values
    {
        public string name;
        public Vector3 fieldValue;
    }

    /// <summary>
    /// Float counterpart of CellVector3Values; its slots are freed by the same rule.
    /// </summary>
    [System.Serializable]
    public class CellFloatValues
    {
        public string name;
        public float fieldValue;
    }

	public string name;
	/// <summary>
	/// Disabled cells are skipped when a preset is instantiated; Column.CheckBoundaries sets this
	/// flag from a physics overlap test.
	/// </summary>
	public bool disabled;
    public GameObject obstacle;
    /// <summary>
    /// Sideways lane offset measured in track widths; the default layout gives the first three
    /// cells -1, 0 and 1.
    /// </summary>
    public int cellIndex;
    /// <summary>
    /// Six slots each; when every slot is taken, SetVectorValue or SetFloatValue logs an error and
    /// drops the value.
    /// </summary>
    public CellVector3Values[] vectorValues = new CellVector3Values[6];
    public CellFloatValues[] floatValues = new CellFloatValues[6];

    public Cell(string _name)
    {
        name = _name;
    }

    /// <summary>
    /// Shifts the column's point along the module's left axis by tracksWidth times cellIndex. With
    /// tracksWidth 2, cellIndex -1 lands 2 units toward the module's right, cellIndex 1 lands 2
    /// units to the left, and 0 stays on the column point.
    /// </summary>
    public Vector3 GetPosition(Module _module, Column _column)
    {
        return _column.GetPosition(_module) + _module.transform.right * -1.0f * (ModulesManager.Instance.tracksWidth * cellIndex);
    }

    /// <summary>
    /// Returns Vector3.zero for an unknown name, which matches SetVectorValue treating zero as no
    /// entry.
    /// </summary>
    public Vector3 GetVectorValue(string _fieldName)
    {
        Cell.CellVector3Values foundField = SearchField(_fieldName);
        Vector3 targetReturn = Vector3.zero;

        if (foundField != null)
            targetReturn = foundField.fieldValue;

        return targetReturn;
    }

    /// <summary>
    /// Has three cases. An existing entry gets the new nonzero value. A new nonzero value takes the
    /// first free slot. Writing zero to an existing name clears its slot. Writing zero to a name
    /// that is absent changes nothing.
    /// </summary>
    public void SetVectorValue(string _fieldName, Vector3 _newValue)
    {
        Cell.CellVector3Values foundField = SearchField(_fieldName);

        if (foundField != null && _newValue != Vector3.zero)
        {
            foundField.fieldValue = _newValue;
        }
        else if (foundField == null && _newValue != Vector3.zero)
        {
            bool successAdd = false;

            for (int i = 0; i < vectorValues.Length; i++)
            {
                if (vectorValues[i] == null || string.IsNullOrEmpty(vectorValues[i].name))
                {
                    vectorValues[i] = new Cell.CellVector3Values();
                    vectorValues[i].name = _fieldName;
                    vectorValues[i].fieldValue = _newValue;
                    successAdd = true;
                    break;
                }
            }

            if (!successAdd)
                Debug.LogError("No enough space for this array, increase array size for: " + obstacle.name + " in " + _fieldName + " in " + name);

        }
        else if (foundField != null && _newValue == Vector3.zero)
        {
            // Nulling the slot frees it for the next new name.
            for (int i = 0; i < vectorValues.Length; i++)
            {
                if (vectorValues[i] != null && vectorValues[i].name == _fieldName)
                {
                    vectorValues[i] = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Scans every slot without stopping early, so if a name appeared twice the last match would be
    /// returned.
    /// </summary>
    private Cell.CellVector3Values SearchField(string _fieldName)
    {
        Cell.CellVector3Values foundField = null;

        foreach (CellVector3Values valueField in vectorValues)
        {
            if (valueField != null && valueField.name == _fieldName)
                foundField = valueField;
        }

        return foundField;
    }

    /// <summary>
    /// Returns 0 for an unknown name; PlaceObstacle relies on this to skip float fields that have
    /// no stored value.
    /// </summary>
    public float GetFloatValue(string _fieldName)
    {
        Cell.CellFloatValues foundField = SearchFloatField(_fieldName);
        float targetReturn = 0f;

        if (foundField != null)
            targetReturn = foundField.fieldValue;

        return targetReturn;
    }

    /// <summary>
    /// Follows the same add, update and remove rules as SetVectorValue, with 0 as the removal
    /// value.
    /// </summary>
    public void SetFloatValue(string _fieldName, float _newValue)
    {
        Cell.CellFloatValues foundField = SearchFloatField(_fieldName);

        if (foundField != null && _newValue != 0f)
        {
            foundField.fieldValue = _newValue;
        }
        else if (foundField == null && _newValue != 0f)
        {
            bool successAdd = false;

            // If not initialized, initialize array values
            if (floatValues == null || floatValues.Length == 0f)
                floatValues = new CellFloatValues[6];

            for (int i = 0; i < floatValues.Length; i++)
            {
                if (floatValues[i] == null || string.IsNullOrEmpty(floatValues[i].name))
                {
                    floatValues[i] = new Cell.CellFloatValues();
                    floatValues[i].name = _fieldName;
                    floatValues[i].fieldValue = _newValue;
                    successAdd = true;
                    break;
                }
            }

            if (!successAdd)
                Debug.LogError("No enough space for this array, increase array size: " + _fieldName + " in: " + name + " for obstacle: " + obstacle.name);

        }
        else if (foundField != null && _newValue == 0f)
        {
            for (int i = 0; i < floatValues.Length; i++)
            {
                if (floatValues[i] != null && floatValues[i].name == _fieldName)
                {
                    floatValues[i] = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null for a null array, just as it does for a missing name.
    /// </summary>
    private Cell.CellFloatValues SearchFloatField(string _fieldName)
    {
        Cell.CellFloatValues foundField = null;

        if (floatValues == null)
            return null;

        foreach (CellFloatValues valueField in floatValues)
        {
            if (valueField != null && valueField.name == _fieldName)
                foundField = valueField;
        }

        return foundField;
    }

    /// <summary>
    /// Copies every field; obstacle is a prefab reference, so both cells point at the same prefab.
    /// </summary>
    public void Copy(Cell _sourceCell)
    {
        name = _sourceCell.name;
        disabled = _sourceCell.disabled;
        obstacle = _sourceCell.obstacle;

        // Entries are duplicated so the two cells do not share them; a source longer than the
        // target array throws.
        if (_sourceCell.vectorValues != null)
        {
            _sourceCell.vectorValues.CopyTo(vectorValues, 0);
            for (int i = 0; i < _sourceCell.vectorValues.Length; i++)
                if (vectorValues[i] != null)
                    vectorValues[i] = new CellVector3Values { name = vectorValues[i].name, fieldValue = vectorValues[i].fieldValue };
        }

        if (_sourceCell.floatValues != null)
        {
            _sourceCell.floatValues.CopyTo(floatValues, 0);
            for (int i = 0; i < _sourceCell.floatValues.Length; i++)
                if (floatValues[i] != null)
                    floatValues[i] = new CellFloatValues { name = floatValues[i].name, fieldValue = floatValues[i].fieldValue };
        }

        cellIndex = _sourceCell.cellIndex;
    }

    /// <summary>
    /// Empties both tables by allocating fresh six-slot arrays; name, obstacle, disabled and
    /// cellIndex keep their values.
    /// </summary>
    public void ResetValues()
    {
        vectorValues = new CellVector3Values[6];
        floatValues = new CellFloatValues[6];
    }
}
