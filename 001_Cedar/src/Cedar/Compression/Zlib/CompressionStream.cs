/*
 * Keeps a native zlib stream state for a wrapped stream, working in one direction chosen by a
 * CompressionOptions value. Bit 0x10 marks compression and carries the level in the low four bits,
 * and bit 0x20 marks decompression. The mode bits decide CanRead, CanWrite, which zlib end call
 * runs at teardown, and which counter divides the other in CompressionRatio.
 */
namespace Cedar.Compression.Zlib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Each level value is 16 plus the level (0x10 | n), Compress is 0x1F, a write value whose low
    /// bits name no level, and Decompress is 0x20.
    /// </summary>
    public enum CompressionOptions
    {
        CompressBest         = CompressLevelNine,
        CompressLevelNine    = 25,
        CompressLevelEight   = 24,
        CompressLevelSeven   = 23,
        CompressLevelSix     = 22,
        CompressLevelFive    = 21,
        CompressLevelFour    = 20,
        CompressLevelThree   = 19,
        CompressLevelTwo     = 18,
        CompressLevelOne     = 17,
        CompressLevelZero    = 16,
        CompressFast         = CompressLevelOne,
        CompressNone         = CompressLevelZero,
        Compress             = 31,
        Decompress           = 32
    }   /* CompressionOptions */

    public partial class CompressionStream:  System.IO.Stream
    {
        private const int            MAX_BUFFER_SIZE = 4000;

        private System.IO.Stream     pStream;
        private CompressionOptions   compressOpt;
        private bool                 success;
        /// <summary>
        /// Native z_stream state that FreeResources ends, releases with libc free and then sets to
        /// null.
        /// </summary>
        private unsafe z_stream_s*    pStreamInfo;

        private byte[]               workData;
        private int                  workDataPos;
        private UInt32               crcValue;
        private UInt64               bytesIn;
        private UInt64               bytesOut;

        private int CompressionLevel(CompressionOptions opt)
        {
            // The low four bits hold the level: CompressLevelSix (22) gives 6, while Compress (31)
            // gives 15, which is outside 0 to 9 and becomes -1, zlib's default-level value.
            int compLevel = ((int) opt) & 0x0f;

            if ((compLevel < 0) || (compLevel > 9))
            {
                compLevel = -1;
            }

            return compLevel;
        }

        private bool IsReading()
        {
            // Tests bit 0x20, which Decompress is the only named value to set.
            return ((compressOpt & CompressionOptions.Decompress) != 0);
        }


        private bool IsWriting()
        {
            // Tests bit 0x10, which every level value and Compress (31) set, but Decompress (32)
            // does not.
            return ((((int) compressOpt) & 0x10) != 0);
        }


        private unsafe void FreeResources()
        {
            // The end call has to match the direction the stream was opened in, and it runs before
            // free because it reads the struct.
            if (IsWriting())
            {
                Module.deflateEnd(pStreamInfo);
            }
            else
            {
                Module.inflateEnd(pStreamInfo);
            }

            Module.free(pStreamInfo);
            pStreamInfo      = null;
            this.pStream     = null;
        }


        public static unsafe string ZLibVersion
        {
            get
            {
                // Copies the NUL-terminated version text returned by the native library into a
                // managed string.
                return new String(Module.zlibVersion());
            }   /* ZLibVersion */
        }

        /// <summary>Return a proper Compression Option for a given compression level</summary>
        public  static CompressionOptions GetLevel(int nLevel)
        {
            CompressionOptions opt;

            if (0 <= nLevel && nLevel <= 9)
            {
                // For example, 7 gives 16 | 7 = 23, which is CompressLevelSeven, and a level out
                // of range falls back to Compress, which CompressionLevel maps to -1.
                opt = (CompressionOptions) (((int) CompressionOptions.CompressLevelZero) | nLevel);
            }
            else
            {
                opt = CompressionOptions.Compress;
            }

            return opt;
        }

        /// <summary>Return CRC for data stream</summary>
        public UInt32 CRC
        {
            get
            {
                return this.crcValue;
            }   /* CRC */
        }

        /// <summary>Return Bytes In for data stream</summary>
        public UInt64 BytesIn
        {
            get
            {
                return this.bytesIn;
            }   /* BytesIn */
        }

        /// <summary>Return Bytes Out for data stream</summary>
        public UInt64 BytesOut
        {
            get
            {
                return this.bytesOut;
            }   /* BytesOut */
        }

        /// <summary>Return Compression percent for data stream</summary>
        public double CompressionRatio
        {
            get
            {
                double ratio;

                if (IsWriting())
                {
                    // The zero guard avoids a division by zero, and 1000 bytes in with 250 out
                    // gives 75, while output larger than input gives a negative value.
                    if (bytesIn == 0)
                        ratio = 0.0;
                    else
                        ratio = (100.0 - (bytesOut * 100.0) / bytesIn);
                }
                else
                {
                    // When reading, the counters swap roles and bytesIn is divided by bytesOut.
                    if (bytesOut == 0)
                        ratio = 0.0;
                    else
                        ratio = (100.0 - (bytesIn * 100.0) / bytesOut);
                }

                return ratio;
            }   /* CompressionRatio */
        }

        public override bool CanRead
        {
            get
            {
                return IsReading();
            }   /* CanRead */
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }   /* CanSeek */
        }

        public override bool CanWrite
        {
            get
            {
                return IsWriting();
            }   /* CanWrite */
        }

        public void CloseStream()
        {
            Close();
        }
    }     /* CompressionStream */
}   /* Cedar.Compression.Zlib */
