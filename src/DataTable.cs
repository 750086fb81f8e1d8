using System.Collections.Generic;
using System;
 
/// <summary>
/// A simple in-memory table: an ordered list of column names plus rows keyed by those names.
/// </summary>
public class DataTable
{
	/// <summary>
	/// Store all columns
	/// </summary>
	public List<string> Columns { get; set; }

	/// <summary>
	/// Store all rows
	/// </summary>
	public List<DataRow> Rows { get; set; }

	/// <summary>
	/// Constructor 
	/// </summary>
	public DataTable()
	{
		Columns = new List<string>();
		Rows = new List<DataRow>();
	}

	/// <summary>
	/// Get a row of the data table
	/// </summary>
	/// <param name="row">The row number to retreive</param>
	public DataRow this[int row]
	{
		get
		{
			// Throws ArgumentOutOfRangeException when the row index is out of range.
			return Rows[row];
		}
	}

	/// <summary>
	/// Add a new row to the data table
	/// </summary>
	/// <param name="values">
	/// A list of values in the order corresponding to the columns
	/// </param>
	 public void AddRow(object[] values)
	 {
		// The number of values must match the number of columns
		if (values.Length != Columns.Count)
		{
			// Checked before building the row, so a mismatched call adds nothing.
			throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
		}
		
		// Create a datarow to hold the values
		DataRow row = new DataRow();
		
		// Fill the row with the value
		for (int i = 0; i < values.Length; i++)
		{
			// Duplicate column names overwrite earlier values in the same row.
			row[Columns[i]] = values[i];
		}
		
		Rows.Add(row);
	 }
}
