/*
 * Checks the zlib and Base64 streams against .NET's own ZLibStream and Convert.ToBase64String. It
 * covers output at every level with its byte counts, CRC and ratio, and decoding another
 * compressor's output. It also covers failure on corrupt, cut or non-zlib input, Base64 line
 * layout and padding, and the two layers stacked. CompressBytes closes each writer before its
 * output or statistics are read.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Cedar;
using Cedar.Compression;
using Cedar.Compression.Zlib;
using Xunit;

public class CompressionTests
{
    /// <summary>
    /// Text cycles through 37 distinct pieces, so it compresses well. Pieces 0 to 9 are 7
    /// characters and 10 to 36 are 8. That gives 54 full cycles of 286 bytes plus 14, or 15458
    /// bytes.
    /// </summary>
    static readonly byte[] Text = Encoding.ASCII.GetBytes(
        string.Concat(Enumerable.Range(0, 2000).Select(i => "line " + i % 37 + ";")));

    /// <summary>
    /// Decoding with an independent zlib implementation proves the output is standard zlib format,
    /// not only readable by Decompress.
    /// </summary>
    static byte[] OtherZlibInflate(byte[] data)
    {
        var plain = new MemoryStream();
        new ZLibStream(new MemoryStream(data), CompressionMode.Decompress).CopyTo(plain);
        return plain.ToArray();
    }

    static byte[] CompressBytes(byte[] plain, CompressionOptions option, out Compress writer)
    {
        var output = new MemoryStream();
        writer = new Compress(output, option);
        writer.Write(plain);
        writer.Close();
        return output.ToArray();
    }

    [Fact]
    public void Compress_at_each_level_gives_a_zlib_stream_with_its_statistics()
    {
        // GetLevel(0) to GetLevel(9), plus the default option, make eleven runs.
        foreach (var option in Enumerable.Range(0, 10).Select(CompressionStream.GetLevel).Append(CompressionOptions.Compress))
        {
            byte[] packed = CompressBytes(Text, option, out Compress writer);
            Assert.Equal(Text, OtherZlibInflate(packed));
            Assert.Equal((ulong) Text.Length, writer.BytesIn);
            Assert.Equal((ulong) packed.Length, writer.BytesOut);
            // The ratio is the percentage saved. For example, 15458 bytes in and 1000 out gives
            // 100 - 6.47 = 93.53. It is compared to 9 decimal places.
            Assert.Equal(100.0 - packed.Length * 100.0 / Text.Length, writer.CompressionRatio, 9);
        }
        CompressBytes(Encoding.ASCII.GetBytes("123456789"), CompressionOptions.Compress, out Compress check);
        Assert.Equal(0xCBF43926u, check.CRC);
    }

    [Fact]
    public void CompressionStream_compresses_in_pieces_and_levels_differ()
    {
        var output = new MemoryStream();
        var stream = new CompressionStream(output, CompressionOptions.CompressBest);
        // This makes sixteen Write calls: fifteen of 1000 bytes and a last one of 458.
        for (int i = 0; i < Text.Length; i += 1000)
            stream.Write(Text, i, Math.Min(1000, Text.Length - i));
        stream.Close();
        Assert.Equal(Text, OtherZlibInflate(output.ToArray()));
        Assert.True(stream.CompressionRatio > 90);

        byte[] stored = CompressBytes(Text, CompressionOptions.CompressNone, out _);
        byte[] standard = CompressBytes(Text, CompressionOptions.Compress, out _);
        // Stored blocks add block headers and zlib framing without shrinking anything, so the
        // output is longer than the input.
        Assert.True(stored.Length > Text.Length);
        // The default Compress option must give exactly the same bytes as level six.
        Assert.Equal(standard, CompressBytes(Text, CompressionOptions.CompressLevelSix, out _));
    }

    [Fact]
    public void Decompress_reads_another_zlibs_stream_with_its_statistics()
    {
        var packed = new MemoryStream();
        using (var other = new ZLibStream(packed, CompressionLevel.Optimal, true))
            other.Write(Text);
        CompressBytes(Text, CompressionOptions.Compress, out Compress writer);

        var reader = new Decompress(new MemoryStream(packed.ToArray()));
        // Asking for 10 bytes more than exist checks that reading stops at the end of the zlib
        // stream.
        Assert.Equal(Text, reader.ReadBytes(Text.Length + 10));
        Assert.Equal((ulong) packed.Length, reader.BytesIn);
        Assert.Equal((ulong) Text.Length, reader.BytesOut);
        // The CRC covers the uncompressed bytes, so it matches even though the compressed bytes
        // come from another compressor.
        Assert.Equal(writer.CRC, reader.CRC);
        Assert.Equal(100.0 - packed.Length * 100.0 / Text.Length, reader.CompressionRatio, 9);
    }

    [Fact]
    public void Decompress_refuses_corrupt_and_truncated_input()
    {
        byte[] packed = CompressBytes(Text, CompressionOptions.Compress, out _);
        byte[] corrupt = (byte[]) packed.Clone();
        corrupt[packed.Length / 2] ^= 0xff;

        // The three inputs are a middle byte with every bit flipped, a stream missing its last 6
        // bytes and plain text that is not zlib at all. Each must throw CompressionException.
        foreach (var input in new[] { corrupt, packed.Take(packed.Length - 6).ToArray(), Text })
        {
            var error = Assert.Throws<CompressionException>(() => new Decompress(new MemoryStream(input)).BaseStream.CopyTo(Stream.Null));
            Assert.Contains("ModuleZLib", error.Message);
        }
    }

    [Fact]
    public void Base64_encodes_as_base64_with_76_character_lines_and_decodes_back()
    {
        // These lengths leave 0, 1 and 2 bytes over a multiple of three, which need 0, 2 and 1 '='
        // respectively, as the formula below checks.
        foreach (int length in new[] { 300, 301, 302 })
        {
            byte[] data = Text.Take(length).ToArray();
            var encoded = new MemoryStream();
            var encoder = new Base64Stream(encoded, Base64Options.Encode);
            // 100 is not a multiple of three, so one group spans both Write calls and needs
            // bitSelect and lastBits to carry over.
            encoder.Write(data, 0, 100);
            encoder.Write(data, 100, length - 100);
            encoder.Close();

            string text = Encoding.ASCII.GetString(encoded.ToArray());
            // 300 bytes give 400 characters: five full 76-character lines joined by CRLF, then 20
            // characters.
            Assert.Equal(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks), text);
            Assert.Equal(new string('=', (3 - length % 3) % 3), text.Substring(text.TrimEnd('=').Length));

            var decoded = new byte[length + 10];
            var decoder = new Base64Stream(new MemoryStream(encoded.ToArray()), Base64Options.Decode);
            // A single Read returns every decoded byte even though the buffer has room for 10
            // more. The second Read returns 0 because the end has already been found.
            Assert.Equal(length, decoder.Read(decoded, 0, decoded.Length));
            Assert.Equal(data, decoded.Take(length));
            Assert.Equal(0, decoder.Read(decoded, 0, decoded.Length));
        }
    }

    [Fact]
    public void Compress_over_Base64_and_Decompress_over_Base64_round_trip()
    {
        var encoded = new MemoryStream();
        var writer = new Compress(new Base64Stream(encoded, Base64Options.Encode), CompressionOptions.Compress);
        writer.Write(Text);
        writer.Close();

        var reader = new Decompress(new Base64Stream(new MemoryStream(encoded.ToArray()), Base64Options.Decode));
        Assert.Equal(Text, reader.ReadBytes(Text.Length + 10));
        Assert.Equal(writer.CRC, reader.CRC);
        // Equal counts show that the Base64 layer passes the compressed bytes through unchanged.
        Assert.Equal(writer.BytesOut, reader.BytesIn);
    }

    [Fact]
    public void AssemblyLoader_runs_and_the_machines_zlib_answers()
    {
        var loader = new AssemblyLoader();
        loader.Initialize();
        Assert.Matches(@"^1\.\d+\.\d+", CompressionStream.ZLibVersion);
        loader.Terminate();
    }

    [Fact]
    public void Level_mapping_ratio_and_unsupported_members()
    {
        Assert.Equal(CompressionOptions.CompressLevelFour, CompressionStream.GetLevel(4));
        // Levels outside 0 to 9 map to the default Compress option.
        Assert.Equal(CompressionOptions.Compress, CompressionStream.GetLevel(10));
        Assert.Equal(CompressionOptions.Compress, CompressionStream.GetLevel(-1));

        var empty = new CompressionStream(new MemoryStream(), CompressionOptions.Compress);
        Assert.Equal(0.0, empty.CompressionRatio);
        Assert.Throws<NotSupportedException>(() => empty.Length);
        Assert.Throws<NotSupportedException>(() => new Base64Stream(new MemoryStream(), Base64Options.Decode).Position);
    }
}
