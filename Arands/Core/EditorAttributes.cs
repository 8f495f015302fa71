using System;

namespace Arands.Core
{
    /// <summary>Names a component class for a level editor's palette.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActorAttribute : Attribute
    {
        public string Name, Category;
        public Type Type;

        public ActorAttribute(string name, string category, Type type)
        {
            Name = name;
            Category = category;
            Type = type;
        }
    }

    /// <summary>Marks a delegate field a level script may assign.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ScriptedDelegateAttribute : Attribute
    {
    }

    /// <summary>Something with a polygon an editor can reshape.</summary>
    public interface IEditablePath2D
    {
    }
}
