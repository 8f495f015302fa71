/*
 * Resolves string resources by name within the app's own package, falling back to the key or
 * reporting failure when no resource matches.
 */
using System;
using Arands.Core;
using Android.Content;

namespace Throng
{
	class AndroidResourcesProxy : IResourcesProxy
	{
		Context _context;

		public AndroidResourcesProxy(Context context) { _context = context; }

        public String GetString(string key)
        {
            int resId = _context.Resources.GetIdentifier(key, "string", _context.PackageName);

            // GetIdentifier returns 0 for an unknown name, so the key itself is returned as the
            // text.
            if (resId == 0) { return key; }

            return _context.Resources.GetString(resId);
        }

        public bool TryGetString(string key, out string resource)
        {
            int resId = _context.Resources.GetIdentifier(key, "string", _context.PackageName);

            // A missing name gives null and false here instead.
            if (resId == 0) { resource = null; return false; }

            resource = _context.Resources.GetString(resId);

            return true;
        }
    }
}
