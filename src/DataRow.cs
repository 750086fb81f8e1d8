using System.Collections.Generic;
 
/// <summary>
/// A dictionary row whose indexer returns null for an unknown column instead of throwing.
/// </summary>
public class DataRow : Dictionary<string, object>
{
	/// <summary>
	/// Store values for each row
	/// </summary>
	/// <param name="column">The column name</param>
	public new object this[string column]
	{
		get
		{
			// return null if the column is not found
			if (this.ContainsKey(column))
			{
				return base[column];
			}

			// A null result can mean either a missing column or a stored null.
			return null;
		}

		set
	 	{
			// Overwrite the value if the column already exists
			if (this.ContainsKey(column))
			{
				base[column] = value;
			}
			else
			{
				// Adds the key when it is missing, so the setter never throws on a new column.
				this.Add(column, value);
			}
	 	}
	}
}
