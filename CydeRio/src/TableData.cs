using SimpleJSON;
using UnityEngine;

/// <summary>
/// A table background: the path to its texture, loaded lazily from Resources and cached on first
/// use.
/// </summary>
public class TableData : ScriptableObject
{
	[SerializeField]
	private string m_ident;

	[SerializeField]
	private string m_texturePath;

	private Texture2D m_texture;

	public string Ident
	{
		get
		{
			return this.m_ident;
		}
	}

	public bool IsLoaded
	{
		get
		{
			return this.m_texture != null;
		}
	}

	public static TableData FromJsonNode(JSONNode node)
	{
		TableData tableData = ScriptableObject.CreateInstance(typeof(TableData)) as TableData;
		tableData.m_ident = node["ident"];
		tableData.m_texturePath = node["texture"];
		return tableData;
	}

	public Texture2D GetTexture()
	{
		if(this.m_texture == null)
		{
			this.m_texture = Resources.Load(this.m_texturePath, typeof(Texture2D)) as Texture2D;
		}

		return this.m_texture;
	}

	public void Destroy()
	{
		Resources.UnloadAsset(this.m_texture);
		this.m_texture = null;
	}
}
