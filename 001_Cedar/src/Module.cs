/*
 * Declares P/Invoke entry points into the zlib shared library and the C runtime, and they take raw
 * pointers to z_stream_s and byte buffers, so callers must be unsafe code.
 */
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module
{
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflate(z_stream_s* strm, int flush);
    /// <summary>
    /// Takes the running CRC and returns it updated over len bytes at buf, so the value can be
    /// carried from one call to the next.
    /// </summary>
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint crc32(uint crc, byte* buf, uint len);
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflate(z_stream_s* strm, int flush);
    [DllImport("libc"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void *ptr);
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateEnd(z_stream_s* strm);
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateEnd(z_stream_s* strm);
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static unsafe extern sbyte * zlibVersion();
    /// <summary>
    /// These are the functions that zlib's init macros expand to, and version and stream_size let
    /// zlib reject a z_stream_s layout that differs from its own.
    /// </summary>
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateInit_(z_stream_s* strm, sbyte* version, int stream_size);
    [DllImport("libz.so.1"), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateInit_(z_stream_s* strm, int level, sbyte* version, int stream_size);
    [DllImport("libc"), SuppressUnmanagedCodeSecurity]
    public static unsafe extern void *calloc(uint count, uint size);
}
