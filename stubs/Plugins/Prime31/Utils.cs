// Stand-in for the Prime31 plug-in: its logging helper.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(obj == null ? "null" : obj.ToString());
		}
	}
}
