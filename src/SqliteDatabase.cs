using System;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// A SQLite file in the persistent data folder. Each query opens its own connection with pooling
/// off, so a file replaced on disk is read afresh.
/// </summary>
public class SqliteDatabase
{
	private string databasePath;

	public SqliteDatabase(string dbName)
	{
		databasePath = Application.persistentDataPath + "/" + dbName;
	}

	/// <summary>
	/// Runs the query and returns its rows; NULL reads as null. Any failure throws SqliteException.
	/// </summary>
	public DataTable ExecuteQuery(string query)
	{
		DataTable table = new DataTable();
		try
		{
			string connectionString = new SqliteConnectionStringBuilder {
				DataSource = databasePath, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString();
			using (SqliteConnection connection = new SqliteConnection(connectionString))
			{
				connection.Open();
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.CommandText = query;
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						for (int i = 0; i < reader.FieldCount; i++)
						{
							table.Columns.Add(reader.GetName(i));
						}
						while (reader.Read())
						{
							object[] values = new object[reader.FieldCount];
							for (int i = 0; i < reader.FieldCount; i++)
							{
								values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
							}
							table.AddRow(values);
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			throw new SqliteException(e.Message);
		}
		return table;
	}
}
