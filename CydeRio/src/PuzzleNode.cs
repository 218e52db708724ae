/*
 * Records a puzzle piece's id, its position relative to the punch root and its links to
 * neighbouring nodes. Links are built with CreateLink and refreshed with UpdateLinks through the
 * punch's node lookup; RemoveLink also removes the mirrored link on the other node, so ClearLinks
 * removes both sides of each link.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class PuzzleNode : MonoBehaviour {

	[SerializeField]
	int m_id;

	public int Id{
		get{ return m_id;}
	}

	[SerializeField]
	Vector3 m_punchPos;

	public Vector3 PunchPos{
		get{ 
			return m_punchPos;
		}
	}

	[SerializeField]
	bool m_isBorder;
	public bool IsBorder{
		get{ 
			return m_isBorder;
		}
		set{ 
			m_isBorder = value;
		}
	}

	[SerializeField]
	List<PuzzleLink> m_links = new List<PuzzleLink>();

	/// <summary>
	/// Must run before links are built, since link offsets are taken from the stored punch
	/// position.
	/// </summary>
	public void InitNode(int id,Vector3 punshRootPos){
		m_id = id;

		m_punchPos = transform.position - punshRootPos;

		name = "piece_"+id;
	}

	public void CreateLink(PuzzleNode node){

		PuzzleLink link = null;

		// An existing link to the same id is reused, so repeated calls only refresh its offset.
		if(!TryGetLink(node.Id,out link)){
			link = new PuzzleLink();
			link.Id = node.Id;
			m_links.Add(link);
		}

		link.Offset = CalcLinkOffset(node);
	}



	Vector3 CalcLinkOffset(PuzzleNode node){

		return node.m_punchPos - m_punchPos;
	}

	public void ClearLinks(){

		// Each removal shrinks the list, so the loop ends when it is empty.
		while(m_links.Count > 0){
			RemoveLink(m_links[0].Id);
		}
	}

	public void RemoveLink(int id){
		PuzzleLink link = null;
		if(TryGetLink(id, out link))
		{
			m_links.Remove(link);
			PuzzlePunch punch = GetComponentInParent<PuzzlePunch>();
			PuzzleNode node = null;
			// The reverse call finds its link back here and removes it, then finds nothing further
			// on this node, so the recursion stops after one level.
			if(punch != null && punch.TryGetNode(id,out node)){
				node.RemoveLink(m_id);
			}
		}
	}

	public void UpdateLinks(PuzzlePunch punch){

		foreach(PuzzleLink link in m_links){

			PuzzleNode node = null;

			if(punch.TryGetNode(link.Id,out node)){
				link.Offset = CalcLinkOffset(node);
			}
		}
	}

	public bool ContainsId(int id){
		for(int i = 0; i < m_links.Count; i++){
			if(m_links[i].Id == id){
				return true;
			}
		}
		return false;
	}

	public bool TryGetLink(int id,out PuzzleLink link){

		for(int i = 0; i < m_links.Count; i++){
			link = m_links[i];
			if(link.Id == id){
				return true;
			}
		}
		link = null;
		return false;
	}

	public IEnumerable<PuzzleLink> ListLinks(){
		for(int i = 0; i < m_links.Count;i++){

			yield return m_links[i];
		}
	}

	/// <summary>
	/// Picks uniformly among links; the integer Range excludes the count.
	/// </summary>
	public PuzzleLink GetRandomLink(){

		return m_links[UnityEngine.Random.Range(0,m_links.Count)];
	}

	/// <summary>
	/// Returns the difference of the node in relation to the junkPosInPunch.
	/// </summary>
	/// <param name="junkPosInPunch">Junk position in punch.</param>
	public Vector3 GetJunOffset(Vector3 junkPosInPunch){

		// Same axis swap as PuzzleLink.GetModOffset: a difference of (1,2,3) gives (1,-3,2).
		Vector3 diff = m_punchPos - junkPosInPunch;

		return new Vector3(diff.x,-diff.z,diff.y);

	}
}
