/*
 * Names four Unity class kinds, numbered 0 to 3 in declaration order.
 */
using UnityEngine;

namespace BluConsole.Core.UnityLoggerApi
{
	public enum UnityClassType
	{
		ConsoleWindow,
		LogEntries,
		LogEntry,
		InternalEditorUtility
	}
}
