/*
 * ScriptableObject describing one obstacle layout for a module: columns of cells, power item
 * positions, a difficulty range and flags. Columns are labelled with letters from alphabet in
 * creation order, and Initialize(Module) links each column back to this preset and checks it
 * against the module only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Preset : ScriptableObject {

	public List<Column> columns = new List<Column>();
	public List<Vector3> powerItems = new List<Vector3>();
	public float minDifficulty;
	public float maxDifficulty = 1;
	public int version;
	public bool enabled = true;
	public bool pasiveTutorial;
	
	private bool initialized;
	private readonly char[] alphabet = new char[]{'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'Y', 'Z'};
	/// <summary>
	/// Creates _columns columns of _rows cells each along _direction; _columns must not exceed the
	/// 25 letters in alphabet.
	/// </summary>
	public void Initialize(int _rows, int _columns, Vector3 _direction, string _name){
		this.name = _name;
		for(int j = 0; j < _columns; j++){
			columns.Add(new Column(_rows, _direction,alphabet[j] +""));
		}
		
	}
	
	public void Initialize(Module _module)
	{
		if(!initialized){
			foreach(Column column in columns)
			{
				column.SetPreset(this);
				column.CheckBoundaries(_module);
			}
			initialized = true;
		}
		
	}
	
	public int GetColumnIndex(Column _column)
	{
		int index = columns.IndexOf(_column);
		if(index == -1)
		{
			Debug.LogError("Column: " + _column.name + " not found in preset: " + this.name);
		}
		
		return index;
	}
	
	public void RemoveColumn(int _columnIndex)
	{
		if(_columnIndex > columns.Count-1 ||_columnIndex < 0)
		{
			Debug.LogError("_columnIndex out of Range: " + _columnIndex);
		}
		columns.RemoveAt(_columnIndex);
	}
	
	
	public void AddColumn(int _rows, Vector3 _localDirection){
		Column c = new Column(_rows, _localDirection, alphabet[columns.Count] +"");
		c.SetPreset(this);
		// Columns are spaced by obstaclesRowSeparation: with separation 2 and three existing
		// columns, the new one gets offset 6.
		c.columnAxisOffset = ModulesManager.Instance.obstaclesRowSeparation * columns.Count;
		for(int j = 0; j < c.cells.Length;j++){
			// Cells are numbered starting at -1, so cell 0 gets index -1.
			c.cells[j].cellIndex =j - 1;
		}
		columns.Add(c);
	}
	
	public Vector3 GetLocalDirection()
	{
		// Reads the first column, so the preset needs at least one.
		return columns[0].columnsDirection;
	}
}
