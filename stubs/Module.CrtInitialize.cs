// Stand-in for the C runtime start-up and shut-down of a Windows mixed assembly (__crt_dll_initialize,
// __crt_dll_terminate), which have no counterpart on this machine: there is no native C runtime to
// start or stop here, so both report success.
internal partial class Module
{
    public static bool __crt_dll_initialize()
    {
        return true;
    }

    public static bool __crt_dll_terminate()
    {
        return true;
    }
}
