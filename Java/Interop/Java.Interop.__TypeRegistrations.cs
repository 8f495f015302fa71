/*
 * Holds a package-registration call and a helper that resolves a Java type name to a managed Type
 * through TypeManager mappings.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			// Both arrays are empty, so no package names or converters are passed.
			TypeManager.RegisterPackages (
					new string[]{
					},
					new Converter<string, Type>[]{
					}
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}
	}
}
