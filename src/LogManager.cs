using System.IO;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;

/// <summary>
/// Owns the statistics table: every entry is saved to a file at once, so the table outlives the
/// session, and TrySend hands it to the server (RequestStat). A sent table is dropped; a failed one
/// is kept for the next attempt.
/// </summary>
public class LogManager
{
	private const string FILE_NAME = "stat.log";

	private static LogManager _instance;

	public static LogManager Instance
	{
		get { return _instance ?? (_instance = new LogManager()); }
	}

	public LogTable Table { get; private set; }

	private LogTable _sendingTable;
	private string _filePath;

	public void Init()
	{
		_filePath = Path.Combine(Application.persistentDataPath, FILE_NAME);
		SetTable(new LogTable());
	}

	/// <summary>
	/// Takes the table saved by an earlier session (entries not sent yet) and adds to it what this
	/// session has logged so far.
	/// </summary>
	public void SetTableFromFile()
	{
		LogTable saved = null;
		if (File.Exists(_filePath))
		{
			string json = File.ReadAllText(_filePath);
			if (!string.IsNullOrEmpty(json))
			{
				saved = JsonUtility.FromJson<LogTable>(json);
			}
		}

		LogTable current = Table;
		SetTable(saved ?? new LogTable());
		Table.AddRange(current);
	}

	public void TrySend()
	{
		if (_sendingTable != null || Table.IsEmpty)
		{
			return;
		}

		_sendingTable = Table;
		SetTable(new LogTable());

		RequestStat.Log(_sendingTable, response =>
		{
			_sendingTable = null;
			Save();
		}, () =>
		{
			LogTable failed = _sendingTable;
			_sendingTable = null;
			LogTable current = Table;
			SetTable(failed);
			Table.AddRange(current);
		});
	}

	private void SetTable(LogTable table)
	{
		if (Table != null)
		{
			Table.OnChanged -= Save;
		}

		Table = table;
		Table.OnChanged += Save;
	}

	/// <summary>
	/// Saves what is not confirmed by the server yet: the table being sent and the current one.
	/// </summary>
	private void Save()
	{
		LogTable toSave = Table;
		if (_sendingTable != null)
		{
			toSave = new LogTable();
			toSave.AddRange(_sendingTable);
			toSave.AddRange(Table);
		}

		File.WriteAllText(_filePath, JsonUtility.ToJson(toSave));
	}
}
