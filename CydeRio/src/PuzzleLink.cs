/*
 * Serializable link from one node to a neighbour id, with its offset.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleLink {

	[SerializeField]
	int m_id;

	[SerializeField]
	Vector3 m_offset;

	public int Id{
		get{ return m_id;}
		set{ m_id = value;}
	}

	public Vector3 Offset{
		get{ return m_offset;}
		set{ m_offset = value;}
	}

	/// <summary>
	/// Swaps axes as (x, -z, y); e.g. (1,2,3) becomes (1,-3,2).
	/// </summary>
	public Vector3 GetModOffset(){
		return new Vector3(m_offset.x,-m_offset.z,m_offset.y);
	}
}
