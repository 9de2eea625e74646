namespace Cedar.Reflection
{
    /// <summary>
    /// Base of a loader that prepares and releases the native runtime of a mixed assembly.
    /// </summary>
    public abstract class MixedAssemblyLoader
    {
        public abstract void Initialize();

        public abstract void Terminate();
    }
}
