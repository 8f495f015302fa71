namespace Arands.Core
{
    /// <summary>
    /// The platform's localised strings (Engine.Resources).
    /// </summary>
    public interface IResourcesProxy
    {
        /// <summary>The string, or the key itself when there is none.</summary>
        string GetString(string name);

        /// <summary>False and null when there is no such string.</summary>
        bool TryGetString(string name, out string value);
    }
}
