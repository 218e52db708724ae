/*
 * Toast positions: Top 0, Bottom 1, Center 2; Top is the default.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGToastPlacement
	{
		Top,
		Bottom,
		Center
	}
}
