namespace Cedar.Compression.Zlib
{
    using System;
    using System.IO;

    /// <summary>
    /// Reader over a decompressing stream; the statistics properties pass through to that stream.
    /// </summary>
    public class Decompress:  BinaryReader
    {
        private CompressionStream pStream;

        /// <summary>Decompresses what is read from the stream</summary>
        public Decompress(Stream stream)
            : base(new CompressionStream(stream, CompressionOptions.Decompress))
        {
            this.pStream = (CompressionStream) BaseStream;
        }

        /// <summary>Return CRC for data stream</summary>
        public UInt32 CRC
        {
            get
            {
                // Reads the stream's field, so it is valid only while pStream is set.
                return pStream.CRC;
            }   /* CRC */
        }

        /// <summary>Return Bytes In for data stream</summary>
        public UInt64 BytesIn
        {
            get
            {
                return pStream.BytesIn;
            }   /* BytesIn */
        }

        /// <summary>Return Bytes Out for data stream</summary>
        public UInt64 BytesOut
        {
            get
            {
                return pStream.BytesOut;
            }   /* BytesOut */
        }

        /// <summary>Return Compression percent for data stream</summary>
        public double CompressionRatio
        {
            get
            {
                return pStream.CompressionRatio;
            }   /* CompressionRatio */
        }
    }     /* Decompress */
}   /* Cedar.Compression.Zlib */
