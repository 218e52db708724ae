/*
 * Holds one piece-cut layout read from a bundled JSON entry. FromJsonNode creates the
 * ScriptableObject and fills its serialized fields. The mesh and normal map are loaded from
 * Resources only on first request, then cached. Destroy releases the normal map and drops the mesh
 * reference, so a later GetMesh call loads the mesh again.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Piece-cut layout (grid counts, spacing, depth scale) plus paths to a mesh and normal map that
/// are loaded lazily.
/// </summary>
public class PunchData : ScriptableObject
{
	public PunchData()
	{
	}

	[SerializeField]
	private string m_ident;

	[SerializeField]
	private string m_meshPath;

	[SerializeField]
	private string m_normalPath;

	[SerializeField]
	private int m_piecesX;

	[SerializeField]
	private int m_piecesY;

	[SerializeField]
	private Vector2 m_gridSpacing;

	[SerializeField]
	private float m_zScale;

	private GameObject m_mesh;

	private Texture2D m_normal;

	public string Ident
	{
		get
		{
			return this.m_ident;
		}
	}

	public string MeshPath
	{
		get
		{
			return this.m_meshPath;
		}
	}

	public string NormalPath
	{
		get
		{
			return this.m_normalPath;
		}
	}

	public int PiecesX
	{
		get
		{
			return this.m_piecesX;
		}
	}

	public int PiecesY
	{
		get
		{
			return this.m_piecesY;
		}
	}

	public Vector2 GridSpacing
	{
		get
		{
			return this.m_gridSpacing;
		}
	}

	public float ZScale
	{
		get
		{
			return this.m_zScale;
		}
	}

	public static PunchData FromJsonNode(JSONNode node)
	{
		PunchData punchData = ScriptableObject.CreateInstance(typeof(PunchData)) as PunchData;
		punchData.m_ident = node["ident"];
		punchData.m_meshPath = node["mesh"];
		punchData.m_normalPath = node["normal"];
		punchData.m_piecesX = node["pieceX"].AsInt;
		punchData.m_piecesY = node["pieceY"].AsInt;
		punchData.m_gridSpacing.x = node["gridX"].AsFloat;
		punchData.m_gridSpacing.y = node["gridY"].AsFloat;
		punchData.m_zScale = node["zScale"].AsFloat;
		return punchData;
	}

	public GameObject GetMesh()
	{
		if(this.m_mesh == null)
		{
			// Returns the loaded prefab asset itself, not an instance, so every caller shares one
			// object and should instantiate it before changing it.
			this.m_mesh = (Resources.Load(this.m_meshPath, typeof(GameObject)) as GameObject);
		}

		return this.m_mesh;
	}

	public Texture2D GetNormalMap(bool hq = true)
	{
		if(this.m_normal == null)
		{
			// The quality flag only matters on the first call; after that the cached map is
			// returned whatever hq is.
			string path = (!hq) ? (this.m_normalPath + "_lq") : this.m_normalPath;
			this.m_normal = (Resources.Load(path, typeof(Texture2D)) as Texture2D);
		}

		return this.m_normal;
	}

	public void Destroy()
	{
		Resources.UnloadAsset(this.m_normal);
		// Resources.UnloadAsset cannot be used on GameObjects, so the prefab is only dereferenced
		// here and left for Resources.UnloadUnusedAssets to free.
		this.m_mesh = null;
	}
}
