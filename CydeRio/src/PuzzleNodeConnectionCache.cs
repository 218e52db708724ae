/*
 * Keeps the ids that a group's nodes link to but that are not members of the group, so a join
 * check can test a single id against that list.
 */
using System.Collections;
using System.Collections.Generic;

//speeds up the lookup process, updates with same number of pieces as a junk
public class PuzzleNodeConnectionCache {

	public List<int> m_connections = new List<int>();

	public PuzzleNodeConnectionCache (){

	}

	public void UpdateCache(Dictionary<int,PuzzlePiece> pieces){

		UpdateCache(ListNodes(pieces),pieces.Count);
	}

	IEnumerable<PuzzleNode> ListNodes(Dictionary<int,PuzzlePiece> pieces){
		foreach(PuzzlePiece piece in pieces.Values){
			yield return piece.Node;
		}
	}

	/// <summary>
	/// Adds each linked id once, then removes the members' own ids; e.g. node 1 linking to 2 and 3
	/// plus node 2 linking to 1 leaves only 3. The count sizes the member array and must equal the
	/// number of nodes.
	/// </summary>
	public void UpdateCache(IEnumerable<PuzzleNode> nodes,int count){
		int[] memberIds = new int[count];

		int i = 0;
		foreach(PuzzleNode node in nodes){
			memberIds[i] = node.Id;
			foreach(PuzzleLink link in node.ListLinks()){
				int id = link.Id;
				if(!m_connections.Contains(id)){
					m_connections.Add(id);
				}
			}
			i++;
		}

		foreach(int memberId in memberIds){
			m_connections.Remove(memberId);
		}
	}

	public bool IsConnection(int id){
		return m_connections.Contains(id);
	}


}
