/*
 * Returns a type's full name for use as a settings class name, and defines the horizontal and
 * vertical alignment choices.
 */
using System;

namespace Arands.Util
{
    public static class TypeUtils
    {
        /// <summary>The class name that ComponentSettings.ClassName expects.</summary>
        public static string GetClassName(Type type)
        {
            return type.FullName;
        }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
    }
}
