using System.Collections;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Run an action after a delay specified in seconds - use with StartCoroutine().
	/// </summary>
	public static class InvokeHelper
	{
		public static IEnumerator InvokeDelayed(float delay, System.Action callback)
		{
			// WaitForSeconds uses scaled time, so a time scale of zero holds the callback back.
			yield return new UnityEngine.WaitForSeconds(delay);
			callback();
		}
	}
}
