using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

// One server reply: {"error": null or text, "results": [ result set: [ row: [field, ...], ... ], ... ]}.
// The cursor starts before the first row of the first result set; FetchRow moves to the next row,
// HasMoreResult to the next result set. An empty, unreadable or error reply has no rows.
public class DBResultSet
{
	private List<List<IList<object>>> m_vResults = new List<List<IList<object>>>();
	private int m_iResult = 0;
	private int m_iRow = -1;
	private string m_sError = null;

	public DBResultSet(string sText, string[] sCustomInfos, DBRequest request)
	{
		if (string.IsNullOrEmpty(sText))
		{
			m_sError = "No reply";
			return;
		}

		IDictionary<string, object> reply = Json.Deserialize(sText) as IDictionary<string, object>;
		if (reply == null)
		{
			m_sError = "Unreadable reply";
			return;
		}

		object error;
		if (reply.TryGetValue("error", out error) && error != null && error.ToString() != string.Empty)
		{
			m_sError = error.ToString();
			return;
		}

		object results;
		IList<object> sets = reply.TryGetValue("results", out results) ? results as IList<object> : null;
		if (sets == null)
		{
			return;
		}
		foreach (object set in sets)
		{
			List<IList<object>> rows = new List<IList<object>>();
			IList<object> rowList = set as IList<object>;
			if (rowList != null)
			{
				foreach (object row in rowList)
				{
					rows.Add((row as IList<object>) ?? new List<object>());
				}
			}
			m_vResults.Add(rows);
		}
	}

	// Null when the reply came and was read; otherwise why there is nothing to read.
	public string sError
	{
		get { return m_sError; }
	}

	public int RowCount()
	{
		return m_iResult < m_vResults.Count ? m_vResults[m_iResult].Count : 0;
	}

	public int ColumnCount()
	{
		IList<object> row = _CurrentRow();
		return row != null ? row.Count : 0;
	}

	public bool FetchRow()
	{
		if (m_iRow + 1 < RowCount())
		{
			++m_iRow;
			return true;
		}
		m_iRow = RowCount();
		return false;
	}

	public bool HasMoreResult()
	{
		if (m_iResult + 1 < m_vResults.Count)
		{
			++m_iResult;
			m_iRow = -1;
			return true;
		}
		return false;
	}

	// Before the first FetchRow the first row is read.
	private IList<object> _CurrentRow()
	{
		int count = RowCount();
		if (count == 0 || m_iRow >= count)
		{
			return null;
		}
		return m_vResults[m_iResult][Math.Max(m_iRow, 0)];
	}

	public object GetField(int iCol)
	{
		IList<object> row = _CurrentRow();
		object value = (row != null && iCol >= 0 && iCol < row.Count) ? row[iCol] : null;
		return value ?? string.Empty;
	}

	public string GetFieldString(int iCol)
	{
		return Convert.ToString(GetField(iCol), CultureInfo.InvariantCulture);
	}

	public double GetFieldDouble(int iCol)
	{
		object value = GetField(iCol);
		if (value is bool)
		{
			return (bool)value ? 1 : 0;
		}
		double result;
		double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		return result;
	}

	public int GetFieldInt(int iCol)
	{
		return (int)GetFieldDouble(iCol);
	}
}
