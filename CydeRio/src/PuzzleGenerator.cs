/*
 * Builds a playable puzzle from a punch prefab and a motif. LoadPunch loads the prefab from
 * Resources by ident, reusing the loaded one when the ident repeats, and picks the normal map;
 * SetMotif then fills the shared material with the motif texture and that normal map, so LoadPunch
 * should come first. CreatePuzzleAsync instantiates the punch, shuffles its pieces, scatters them
 * at points from the pattern generator, gives each the material and registers it with the puzzle
 * controller, yielding every few pieces; CreatePuzzle runs the same steps to the end in one call.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using System;

using SolbeVan.Fenvitia.Helpa.Helpers;
using CydeRio;

public class PuzzleGenerator : MonoBehaviour {

	[SerializeField]
	GameObject m_model;

    [SerializeField]
    GameObject m_prototype;

    [SerializeField]
    GameObject m_protoJunk;

	/// <summary>
	/// Material set by SetMotif and assigned to every piece built by CreatePuzzleAsync.
	/// </summary>
	Material m_mat;

	Texture m_normalMap;

	[SerializeField]
	PatterPointGenerator m_pointGen;

	GameObject m_punchPrefab;
	PuzzlePunch m_punch;

	[SerializeField]
	bool m_randomRotation = true;

	public bool RandomRotation{
		get{ return m_randomRotation;}
		set{ m_randomRotation = value;}
	}

    public GameObject ProtoJunk
    {
        get { return m_protoJunk; }
    }

	[SerializeField]
	float m_zScale = 1;

	public Vector3 PiceLocalScale{
		get{ return new Vector3(1,1,m_zScale);}
	}

	/// <summary>
	/// Ident of the loaded punch prefab; LoadPunch compares against it to skip reloading.
	/// </summary>
	string m_lastIdent = string.Empty;

	public PuzzlePunch Punch{
		get{ 
			return m_punch;
		}
		set{ 
			m_punch = value;
		}
	}

	void Awake(){
		Services.PuzzleGenerator = this;
	}

	public void LoadPunch(string ident,PunchData punch){

		string punchName = "Punch/prefabs/" + ident;

		bool loadNew = true;
		// A different ident drops the old prefab and unloads unused assets before loading the new
		// one; the same ident keeps the loaded prefab.
		if(m_punchPrefab != null){
			
			if(m_lastIdent != ident){
				Debug.Log("onload m_lastIdent:"+m_lastIdent+", ident:"+ident);
				if(!HardwareHelper.IsEditor){
					Destroy(m_punchPrefab);
				}
                m_punchPrefab = null;
                Resources.UnloadUnusedAssets();

				loadNew = true;
				
			}else{
				loadNew = false;
				Debug.Log("restart no load required m_lastIdent:"+m_lastIdent+", ident:"+ident);
			}
		}

		if(loadNew){
			m_lastIdent = ident;
			m_punchPrefab = Resources.Load(punchName) as GameObject;
		}

		m_normalMap = punch.GetNormalMap(UseHQ(ident));
	}

	/// <summary>
	/// On iPad 2 the listed punch sizes get the lower quality normal map; every other case gets the
	/// high quality one.
	/// </summary>
	bool UseHQ(string ident){
		if(ConfigurationManager.IsiPad2){
			switch(ident){
			case "punch_150":
			case "punch_300":
			case "punch_400":
			case "punch_500":
				Debug.Log("UseHQ:false");
				return false;
			}
		}

		return true;
	}

	public void SetMotif(MotifData motif){

        m_mat = motif.GetMaterial();

		Texture2D texMotif = motif.GetMotif();

        m_mat.mainTexture = texMotif;

        m_mat.SetTexture("_BumpMap", m_normalMap);

        Services.ReferenceCard.MainTexture = texMotif;

    }

	public void SetMotif(Texture2D texMotif,Material mat){

		m_mat = mat;
		if(m_mat != null){
			 
			m_mat.mainTexture = texMotif;
			
              m_mat.SetTexture("_BumpMap", m_normalMap);
		}

        Services.ReferenceCard.MainTexture = texMotif;

    }

	/// <summary>
	/// Drains the coroutine synchronously, so its yields don't wait for frames, and returns the
	/// number of pieces in the new punch.
	/// </summary>
	public int CreatePuzzle(){
		IEnumerator run = CreatePuzzleAsync();
		while(run.MoveNext());
		return m_punch.GetPieces().Count;
	}

	public IEnumerator CreatePuzzleAsync(){

		// Time is stopped while pieces are placed and resumed after the punch is enabled for play.
		Time.timeScale = 0;
		
		GameObject punchObject = GameObject.Instantiate(m_punchPrefab);

		PuzzlePunch punch = punchObject.GetComponent<PuzzlePunch>();

		m_punch = punch;

		List<PuzzlePiece> pieces = punch.GetPieces();

		// Shuffles the pieces into a random order.
		ScramblePieces(pieces);

		// A random turn about y and the punch's spawn spacing map generator points onto the table;
		// e.g. point (1,2) with spacing 3 and no turn lands at (3,0,6).
		Quaternion rot = new Quaternion();
		rot.eulerAngles = new Vector3(0,UnityEngine.Random.Range(0,360));

		Matrix4x4 trans = new Matrix4x4();
		trans.SetTRS(Vector3.zero,rot,Vector3.one * punch.SpawnSpacing);

		System.Collections.Generic.IEnumerator<Vector2> pointGen = m_pointGen.GetPointEnumerator();

		int i = 0;

		foreach(PuzzlePiece piece in pieces){
			// Yields before the first piece and then once every ASYN_FRAM_OPS pieces.
			if(i % PuzzleController.ASYN_FRAM_OPS == 0){
				yield return null;
			}
			i++;

			piece.Bind();

			pointGen.MoveNext();
			Vector2 randPoint = pointGen.Current;

			Vector3 pos = new Vector3(randPoint.x,0,randPoint.y);

			pos = trans * pos;
				
			piece.RootTransfrom.position = pos;
            piece.RootRigidbody.position = pos;

			Quaternion pieceRot = new Quaternion();
			if(m_randomRotation){
				pieceRot.eulerAngles = new Vector3(-90,0,UnityEngine.Random.Range(0,360));
			}else{
				pieceRot.eulerAngles = new Vector3(-90,0,0);
			}
			
			piece.RootTransfrom.rotation = pieceRot;

			MeshRenderer mr = piece.GetComponent<MeshRenderer>();
			mr.sharedMaterial = m_mat;

			Services.PuzzleController.RegisterPiece(piece);
		}

		if(HardwareHelper.IsPhone){

			Services.TableCamera.ZoomMin = punch.ZoomMin*0.7f;
			Services.TableCamera.ZoomMax = punch.ZoomMax*1;
		} else {
			Services.TableCamera.ZoomMax = punch.ZoomMax;
			Services.TableCamera.ZoomMin = punch.ZoomMin;
		}

		punch.EnablePlay();

		Time.timeScale = 1;

	} 

	/// <summary>
	/// Fisher–Yates shuffle in place: each slot from the end swaps with a random slot at or before
	/// it. Lists of zero or one item stay as they are.
	/// </summary>
	public static void ScramblePieces<T>(List<T> pieces){
		for(int n = pieces.Count - 1; n > 0; n--){
			int k = UnityEngine.Random.Range(0,n + 1);
			T swap = pieces[n];
			pieces[n] = pieces[k];
			pieces[k] = swap;
		}
	}

    /// <summary>
    /// Clears only the reference and ident, so the next LoadPunch loads again even for the same
    /// ident; the prefab is not destroyed here.
    /// </summary>
    public void Unload()
    {
        if (m_punchPrefab != null)
        {
            m_punchPrefab = null;
            m_lastIdent = string.Empty;
            
        }
        
        
    }

}
