using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Native entry points linked into this assembly. Each is called directly and unmanaged, with
/// security checks suppressed, so callers must pass valid native pointers.
/// </summary>
internal class Module
{
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflate(z_stream_s* strm, int flush);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint crc32(uint crc, byte* buf, uint len);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflate(z_stream_s* strm, int flush);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void *ptr);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateEnd(z_stream_s* strm);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateEnd(z_stream_s* strm);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern sbyte * zlibVersion();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateInit_(z_stream_s* strm, sbyte* version, int stream_size);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateInit_(z_stream_s* strm, int level, sbyte* version, int stream_size);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern void *calloc(uint count, uint size);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern void __CxxUnregisterExceptionObject(void* exceptionObject, int state);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxDetectRethrow(void* exceptionPointers);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buffer);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern int _DllMainCRTStartup(void* instance, uint reason, void* reserved);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static unsafe extern int InterlockedExchange(int* target, int value);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentThreadId();
}
