// Stand-in for the C runtime start-up of a Windows mixed assembly (__crt_dll_initialize), which has
// no counterpart on this machine: there is no native C runtime to start here, so it reports success.
internal partial class Module
{
    public static bool __crt_dll_initialize()
    {
        return true;
    }
}
