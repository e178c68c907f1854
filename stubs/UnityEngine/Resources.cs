// Stand-in for UnityEngine.Resources: the search that also finds inactive objects and assets.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineHost.FindObjects(type, true, true);
		}
	}
}
