namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	public static class StringHelper
	{
		/// <summary>
		/// True when the text contains any of the terms, each taken as its string form.
		/// </summary>
		public static bool Contains(string text, params object[] terms)
		{
			foreach (object term in terms)
			{
				if (text.Contains(term.ToString()))
				{
					return true;
				}
			}
			return false;
		}
	}
}
