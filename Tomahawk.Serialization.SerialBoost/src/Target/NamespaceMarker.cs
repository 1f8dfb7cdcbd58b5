namespace Tomahawk.Serialization.SerialBoost.Target
{
    /// <summary>
    /// Holds nothing: a namespace exists for other assemblies' using directives only while it
    /// holds a type, and the boost serializers import this one.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
