/*
 * Holds an operating system name and version, with placeholder defaults.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	public class OperatingSystemDescription
	{
		public string Name = "Unknown";
		public string Version = "0";
	}
}
