/*
 * Exception type carrying only a message, passed to the base Exception.
 */
using System;

public class SqliteException : Exception {
	public SqliteException(string message) : base(message) { }
}
