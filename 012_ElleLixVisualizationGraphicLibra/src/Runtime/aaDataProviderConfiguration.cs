namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One data provider to load: the reference prefix it serves ("" for the default), its class
    /// and the assembly that holds it.
    /// </summary>
    internal class aaDataProviderConfiguration
    {
        internal string Prefix { get; private set; }
        internal string ClassName { get; private set; }
        internal string AssemblyName { get; private set; }

        internal aaDataProviderConfiguration(string prefix, string className, string assemblyName)
        {
            Prefix = prefix ?? string.Empty;
            ClassName = className;
            AssemblyName = assemblyName;
        }
    }
}
