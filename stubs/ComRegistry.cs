// Stand-in for the COM class registry: there is no COM here. Classes are found by their [Guid]
// (and [ProgId]) among the loaded assemblies. Compiled only beside src/.
namespace DRASAREN.Interop.Stubs
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.InteropServices;

	internal static class ComRegistry
	{
		public static IEnumerable<Type> Classes()
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.IsClass && t.IsDefined(typeof(GuidAttribute), false))
					{
						yield return t;
					}
				}
			}
		}

		public static string ProgID(Type t)
		{
			object[] a = t.GetCustomAttributes(typeof(ProgIdAttribute), false);
			return a.Length == 0 ? null : ((ProgIdAttribute)a[0]).Value;
		}
	}
}
