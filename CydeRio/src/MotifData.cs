/*
 * Describes one motif by its ident and resource paths. It loads the texture and material on first
 * request and caches them until Destroy releases them.
 */
using SimpleJSON;
using UnityEngine;

public class MotifData : ScriptableObject
{
	public MotifData()
	{
	}

	[SerializeField]
	private string m_ident;

	[SerializeField]
	private string m_motifPath;

	[SerializeField]
	private string m_materialPath;

	private Texture2D m_motif;

	private Material m_material;

	public string Ident
	{
		get
		{
			return this.m_ident;
		}
	}

	public string MotifPath
	{
		get
		{
			return this.m_motifPath;
		}
	}

	public string MaterialPath
	{
		get
		{
			return this.m_materialPath;
		}
	}

	public static MotifData CreateInstance(string ident, string motifPath, string materialPath)
	{
		MotifData motifData = ScriptableObject.CreateInstance(typeof(MotifData)) as MotifData;
		motifData.m_ident = ident;
		motifData.m_motifPath = motifPath;
		motifData.m_materialPath = materialPath;
		return motifData;
	}

	public static MotifData FromJsonNode(JSONNode node)
	{
		MotifData motifData = ScriptableObject.CreateInstance(typeof(MotifData)) as MotifData;
		motifData.m_ident = node["ident"];
		motifData.m_motifPath = node["motif"];
		motifData.m_materialPath = node["material"];
		return motifData;
	}

	public Texture2D GetMotif()
	{
		// A null cache means not loaded yet, so a failed load is tried again on each call.
		if(this.m_motif == null)
		{
			this.m_motif = (Resources.Load(this.m_motifPath, typeof(Texture2D)) as Texture2D);
		}

		return this.m_motif;
	}

	public Material GetMaterial()
	{
		if(this.m_material == null)
		{
			Material material = Resources.Load(this.m_materialPath, typeof(Material)) as Material;
			// The copy lets this motif change its material without touching the shared asset,
			// which is unloaded right after.
			this.m_material = new Material(material);
			Resources.UnloadAsset(material);
		}

		return this.m_material;
	}

	public void Destroy()
	{
		// The texture is a loaded asset and is unloaded, while the material is this object's own
		// copy and is destroyed.
		Resources.UnloadAsset(this.m_motif);
		Destroy(this.m_material);
	}
}
