namespace DRASAREN.Interop
{
	using System;

	internal class Util
	{
		/// <summary>
		/// Copies a into a new one-dimensional array of element type t, indexed from 1 with the
		/// same length. A null input returns null.
		/// </summary>
		public static Array CreateOneBasedArray(Array a, Type t)
		{
			if (null == a)
			{
				return null;
			}

			int[] lower = new int[] {1};
			int[] length = new int[] {a.Length};
			Array ret = Array.CreateInstance(t, length, lower);
			// CopyTo uses index 1 because the destination starts at 1. For a length of 4, slots
			// 1..4 are filled.
			a.CopyTo(ret, 1);
			return ret;
		}
 
		public static Array CreateZeroBasedArray(Array a, Type t)
		{
			// following this NOTE: attributes:
			/*
				If an entity is decorated with the attribute: 
	 
					MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)]
	 
	 
				Or: 
	 
					MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPTStr)]
	 
				Then the library will generate code that cares about null strings. So, this function isn't needed 
				and we can do a direct copy. However, if the attribute is absent, or has some different sub-type 
				specification, we need to use the following code to make sure a null/empty string element is returned 
				to the caller. 
			*/

			if (null == a)
				return null;

			Array ret = Array.CreateInstance(t, a.Length);

			if (t == typeof(System.String))
			{
				for (int i = 0; i < a.Length; i++)
				{
					// Reads from the source's own lower bound, so input indexed 1..n lands at
					// 0..n-1 in the result.
					string val = (string)a.GetValue(a.GetLowerBound(0) + i);
					if (null == val)
						val = string.Empty;

					ret.SetValue(val, i);
				}
			}
			else
			{
				for (int i = 0; i < a.Length; i++)
				{
					ret.SetValue(a.GetValue(a.GetLowerBound(0) + i), i);
				}
			}

			return ret;
		}

		/// <summary>
		/// Creates an empty array of the given size, indexed from 1 to size.
		/// </summary>
		public static Array CreateOneBasedArray(Type t, int size)
		{
			int[] lower = new int[] {1};
			int[] length = new int[] {size};
			return Array.CreateInstance(t, length, lower);
		}

		public static Array CreateZeroBasedArray(Type t, int size)
		{
			return Array.CreateInstance(t, size);
		}

	}
}
