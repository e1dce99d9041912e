/*
 * Represents one column of cells inside a module. The column's point is the module origin plus
 * columnAxisOffset along columnsDirection, turned into world space by the module transform, and
 * each Cell offsets sideways from that point. SetPosition turns a world point back into an offset,
 * clamps the preset's first and last columns, and re-runs the physics check that disables blocked
 * cells. SetPreset must be called before SetPosition, because the clamping asks the preset for
 * this column's index.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Column
{
	public string name;
	public Cell[] cells;
    /// <summary>
    /// Distance from the module origin along the column direction; CalculateDefaultColumnPositions
    /// sets it to the row separation times the column index.
    /// </summary>
    public float columnAxisOffset;
    /// <summary>
    /// Local-space direction, converted through the module transform on every query.
    /// </summary>
    public Vector3 columnsDirection;
    public Vector3 localOffset;
    [HideInInspector]
    public Preset preset;

    /// <summary>
    /// Names the cells in reverse: with 3 rows, cells[0] is 3, cells[1] is 2 and cells[2] is 1.
    /// </summary>
    public Column(int _rows, Vector3 _columnsDirection, string _name)
    {
        cells = new Cell[_rows];
        name = _name;
        columnsDirection = _columnsDirection;

        for (int i = _rows - 1; i >= 0; i--)
        {
            cells[(_rows - 1) - i] = new Cell((i + 1).ToString());
        }
    }

    public void SetPreset(Preset _preset)
    {
        preset = _preset;
    }

    public Vector3 GetPosition(Module _module)
    {
        return _module.transform.position + GetColumnWorldDirection(_module) * columnAxisOffset + _module.transform.InverseTransformDirection(localOffset);
    }

    public Vector3 GetColumnWorldDirection(Module _module)
    {
        return _module.transform.TransformDirection(columnsDirection);
    }

    public void SetPosition(Module _module, Vector3 _globalPosition)
    {
        int columnIndex = preset.GetColumnIndex(this);
        bool overrideDefaultClamp = false;

        // Vector3.Scale multiplies per component, so for an axis direction such as (0,0,1) it
        // keeps only that component. Example: module at (0,0,2) and point (3,0,12) give (0,0,10),
        // an offset of 10.
        Vector3 scaledPosY = Vector3.Scale(GetColumnWorldDirection(_module), _globalPosition);
        Vector3 posInLocal = scaledPosY - Vector3.Scale(GetColumnWorldDirection(_module), _module.transform.position);

        // Only the last column is capped at the module length, so in the example above a length of
        // 8 makes the offset 8. Only the first column snaps to 0 when the point lies behind the
        // origin.
        if (columnIndex < preset.columns.Count - 1)
        {
        }
        else if (posInLocal.magnitude > _module.length)
        {
            overrideDefaultClamp = true;
            columnAxisOffset = _module.length;            
        }

        if (columnIndex > 0)
        {
        }
        else if (Vector3.Dot(GetColumnWorldDirection(_module), _globalPosition - _module.transform.position) <= 0)
        {
            Debug.Log("A");
            overrideDefaultClamp = true;
            columnAxisOffset = 0f;
        }

        // Because the distance is a magnitude it is never negative, so a point behind the origin
        // gives a positive offset for any column but the first.
        if (!overrideDefaultClamp)
            columnAxisOffset = posInLocal.magnitude;


        CheckBoundaries(_module);
    }

    /// <summary>
    /// Re-evaluates every cell, so a cell becomes enabled again once its position is clear.
    /// </summary>
    public void CheckBoundaries(Module _module)
    {
        foreach (Cell cell in cells)
            cell.disabled = !_module.IsValidBoundaries(cell.GetPosition(_module, this));
    }

    /// <summary>
    /// Loops over this column's cells, so the source must have at least as many. The preset
    /// reference is shared, not cloned.
    /// </summary>
    public void Copy(Column _sourceColumn)
    {
        name = _sourceColumn.name;
        columnAxisOffset = _sourceColumn.columnAxisOffset;
        columnsDirection = _sourceColumn.columnsDirection;
        preset = _sourceColumn.preset;
        localOffset = _sourceColumn.localOffset;

        for (int i = 0; i < cells.Length; i++)
        {
            Cell cell = cells[i];
            Cell sourceCell = _sourceColumn.cells[i];
            cell.Copy(sourceCell);
        }
    }
}
