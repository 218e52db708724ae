/*
 * A single-method sink that receives each log line as a string.
 */
using UnityEngine;
using SimpleJSON;

namespace Countly {
	public interface LogListener
	{
		void log(string logText);
	}
}
