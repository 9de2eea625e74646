namespace Cedar.Compression.Zlib
{
    using System;
    using System.IO;

    /// <summary>
    /// Writer over a compressing stream; the statistics properties pass through to that stream.
    /// </summary>
    public class Compress:  BinaryWriter
    {
        private CompressionStream pStream;

        /// <summary>Compresses what is written into the stream, with the option's level</summary>
        public Compress(Stream stream, CompressionOptions option)
            : base(new CompressionStream(stream, option))
        {
            this.pStream = (CompressionStream) OutStream;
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
    }     /* Compress */
}   /* Cedar.Compression.Zlib */
