/*
 * Loads the game's catalogue from a JSON text resource at Awake. Each entry of the data array is
 * sorted by its type into punch, motif and table dictionaries keyed by ident, or into a list of
 * balancing configs. The first balancing entry becomes the global config. Lookups and listings
 * then read from these collections, and OnDestroy releases the assets the loaded entries hold.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class DataComponent : MonoBehaviour
{
	public DataComponent()
	{
	}

	[SerializeField]
	private string m_dataPath;

	private Dictionary<string, PunchData> m_punches = new Dictionary<string, PunchData>();

	private Dictionary<string, MotifData> m_motifs = new Dictionary<string, MotifData>();

	private Dictionary<string, TableData> m_tables = new Dictionary<string, TableData>();

	private List<Balancing> m_balancing = new List<Balancing>();

	private void Awake()
	{
		this.LoadFile();
	}

	private void LoadFile()
	{
		UnityEngine.Object asset = Resources.Load(this.m_dataPath);

		if(asset == null)
		{
			Debug.LogError("Data File not found " + this.m_dataPath);
			return;
		}

		TextAsset textAsset = asset as TextAsset;

		if(textAsset == null)
		{
			Debug.LogError("Data file not a TextAsset");
			return;
		}

		// Clearing first keeps a repeated load from failing on idents that are already present.
		this.m_punches.Clear();
		this.m_motifs.Clear();
		this.m_tables.Clear();
		this.m_balancing.Clear();
		JSONNode root = JSON.Parse(textAsset.text);

		foreach(JSONNode entry in root["data"].AsArray)
		{
			switch(entry["type"].Value)
			{
				case "punch":
					PunchData punchData = PunchData.FromJsonNode(entry);
					// Dictionary.Add throws on a repeated ident, which stops the load and leaves
					// later entries unread. Entries of any other type are skipped.
					this.m_punches.Add(punchData.Ident, punchData);
					break;
				case "motif":
					MotifData motifData = MotifData.FromJsonNode(entry);
					this.m_motifs.Add(motifData.Ident, motifData);
					break;
				case "table":
					TableData tableData = TableData.FromJsonNode(entry);
					this.m_tables.Add(tableData.Ident, tableData);
					break;
				case "balancing":
					this.m_balancing.Add(new Balancing(entry));
					break;
			}
		}

		if(this.m_balancing.Count > 0)
		{
			Balancing.SetConfig(this.m_balancing[0]);
		}

		// The text asset is no longer needed once the nodes are built.
		Resources.UnloadAsset(textAsset);
	}

	public PunchData GetPunch(string ident)
	{
		// Throws KeyNotFoundException for an unknown ident, while GetTable returns null instead.
		return this.m_punches[ident];
	}

	public MotifData GetMotif(string ident)
	{
		return this.m_motifs[ident];
	}

	public TableData GetTable(string ident)
	{
		TableData result;
		if(this.m_tables.TryGetValue(ident, out result))
		{
			return result;
		}

		return null;
	}

	public IEnumerable<string> ListPunchIdents()
	{
		foreach(PunchData punch in m_punches.Values)
		{
			yield return punch.Ident;
		}
	}

	public IEnumerable<string> ListMotifIdents()
	{
		foreach(MotifData motif in m_motifs.Values)
		{
			yield return motif.Ident;
		}
	}

	public IEnumerable<string> ListTableIdents()
	{
		foreach(TableData table in m_tables.Values)
		{
			yield return table.Ident;
		}
	}

	public IEnumerable<TableData> ListTables()
	{
		foreach(TableData table in m_tables.Values)
		{
			yield return table;
		}
	}

	private void OnDestroy()
	{
		foreach(PunchData punchData in m_punches.Values)
		{
			punchData.Destroy();
		}

		foreach(MotifData motifData in m_motifs.Values)
		{
			motifData.Destroy();
		}

		foreach(TableData tableData in m_tables.Values)
		{
			tableData.Destroy();
		}
	}
}
