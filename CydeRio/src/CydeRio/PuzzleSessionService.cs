/*
 * Saves and removes unfinished puzzle sessions in persistence under a prefixed key, one key per
 * puzzle. An index of puzzle IDs is kept in memory and mirrored to PlayerPrefs as a
 * comma-separated string. The static constructor reads the index on first use. Store and Delete
 * update the stored object and the index together, so HasSession can answer from the index without
 * loading anything.
 */
using UnityEngine;
using System.Collections.Generic;

using PuzzleSession = ProtoDataModel.PuzzleSession;

namespace CydeRio
{
	using ProtoDataModel;
	
	public static class PuzzleSessionService
	{
		const string SESSION_PREFIX = "Session_";
		const string INDEX_KEY = "SessionIndex";
		const char INDEX_DELIMITER = ',';
		/// <summary>
		/// Puzzle IDs must not contain the delimiter, because ReadIndex splits the stored string on
		/// it.
		/// </summary>
		static List<string> m_indexList;

		static PuzzleSessionService() {
			m_indexList = new List<string>();
			ReadIndex();
		}

		public static void Store(PuzzleSession session)
		{
			var id = session.puzzle.puzzleId;
			PersistenceManager.Instance.SaveObject(SESSION_PREFIX + id, session);
			AddIndex(id);
		}

		public static void Delete(string puzzleId)
		{
			PersistenceManager.Instance.DestroyObject(SESSION_PREFIX + puzzleId);
			RemoveIndex(puzzleId);
		}

		public static PuzzleSession GetSession(string puzzleId)
		{			
			return PersistenceManager.Instance.LoadObject<PuzzleSession>(SESSION_PREFIX + puzzleId);
		}

		public static bool HasSession(string puzzleId) {
			// The answer comes only from the index; the stored session object is not checked.
			return m_indexList.Contains(puzzleId);
		}

		static void AddIndex(string puzzleId) {
			// Duplicates are skipped, so storing the same puzzle again writes the session but does
			// not rewrite the index.
			if (!m_indexList.Contains(puzzleId)) {

				m_indexList.Add(puzzleId);

				WriteIndex();
			}			
		}

		static void RemoveIndex(string puzzleId) {
			if (m_indexList.Contains(puzzleId)) {

				m_indexList.Remove(puzzleId);

				WriteIndex();
			}			
		}

		static void WriteIndex() {
			// For example, the IDs p1 and p2 are stored as "p1,p2".
			var str = string.Join(INDEX_DELIMITER.ToString(),  m_indexList.ToArray());
			
			PlayerPrefs.SetString(INDEX_KEY, str);			
		}

		static void ReadIndex() {
			m_indexList.Clear();

			var str = PlayerPrefs.GetString(INDEX_KEY, string.Empty);

			// An empty string would split into one empty ID, so it is skipped.
			if (!string.IsNullOrEmpty(str))
				m_indexList.AddRange(str.Split(INDEX_DELIMITER));

		}
	}
}
