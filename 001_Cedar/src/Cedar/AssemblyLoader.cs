using System.Reflection;

using Cedar.Reflection;


namespace Cedar
{
    /// <summary>
    /// Prepares the native runtime that backs the zlib calls, through the mixed-assembly loader.
    /// </summary>
    public class AssemblyLoader : Cedar.Reflection.MixedAssemblyLoader
    {
        /// <summary>
        /// Initializes the MSIL assembly used to implement the runtime
        /// environment. Any activities required
        /// by the runtime environment should be placed here, since some
        /// features are not available until the runtime environment is
        /// intialized.
        /// </summary>
        public override void Initialize()
        {
            // Native runtime setup has to run before any native-backed feature is used.
            Module.__crt_dll_initialize();
        }

        /// <summary>
        /// Release the runtime services provided by the MSIL runtime environmnet
        /// class library. Any required cleanup activities should be placed here.
        /// </summary>
        public override void Terminate()
        {
            Module.__crt_dll_terminate();
        }

    }   /* AssemblyLoader */

}   /* namespace Cedar */
