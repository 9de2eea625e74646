using System.Runtime.InteropServices;

/// <summary>
/// zlib's z_stream, field for field in zlib.h's order; uLong is C's unsigned long, so nuint.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct z_stream_s
{
    public byte*  next_in;
    public uint   avail_in;
    public nuint  total_in;
    public byte*  next_out;
    public uint   avail_out;
    public nuint  total_out;
    public sbyte* msg;
    public void*  state;
    public void*  zalloc;
    public void*  zfree;
    public void*  opaque;
    public int    data_type;
    public nuint  adler;
    public nuint  reserved;
}
