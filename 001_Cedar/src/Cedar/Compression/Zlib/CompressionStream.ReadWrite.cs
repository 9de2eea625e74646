namespace Cedar.Compression.Zlib
{
    using System;

    public partial class CompressionStream
    {
        private const int            Z_OK         = 0;
        private const int            Z_STREAM_END = 1;
        private const int            Z_BUF_ERROR  = -5;
        private const int            Z_NO_FLUSH   = 0;
        private const int            Z_FINISH     = 4;

        /// <summary>
        /// Compresses into the stream when the option is a compress option, else decompresses
        /// from it.
        /// </summary>
        public unsafe CompressionStream(System.IO.Stream stream,
                                        CompressionOptions option)
        {
            this.pStream            = stream;
            this.compressOpt        = option;
            this.workData           = new byte[MAX_BUFFER_SIZE];
            this.workDataPos        = 0;
            this.pStreamInfo        = (z_stream_s*) Module.calloc(1, (uint) sizeof(z_stream_s));

            int rc;
            if (IsWriting())
                rc = Module.deflateInit_(pStreamInfo, CompressionLevel(option), Module.zlibVersion(), sizeof(z_stream_s));
            else
                rc = Module.inflateInit_(pStreamInfo, Module.zlibVersion(), sizeof(z_stream_s));

            if (rc != Z_OK)
            {
                FreeResources();
                throw Fault(rc);
            }
            this.success = true;
        }

        private CompressionException Fault(int zlibCode)
        {
            this.success = false;
            return new CompressionException(CompressionExceptionCode.ModuleZLib, zlibCode);
        }

        /// <summary>
        /// Deflates what is in next_in with the flush mode given and writes all the output that
        /// zlib makes into the inner stream. Z_BUF_ERROR only says that there was nothing to do.
        /// </summary>
        private unsafe void Deflate(int flush)
        {
            do
            {
                int rc;
                fixed (byte* pWork = workData)
                {
                    pStreamInfo->next_out  = pWork;
                    pStreamInfo->avail_out = MAX_BUFFER_SIZE;
                    rc = Module.deflate(pStreamInfo, flush);
                }
                if (rc < 0 && rc != Z_BUF_ERROR)
                    throw Fault(rc);

                pStream.Write(workData, 0, MAX_BUFFER_SIZE - (int) pStreamInfo->avail_out);
                this.bytesIn  = pStreamInfo->total_in;
                this.bytesOut = pStreamInfo->total_out;
            }
            while (pStreamInfo->avail_out == 0);
        }

        public override unsafe void Write(byte[] buffer, int offset, int count)
        {
            // crc32 starts over on a null pointer, which an empty array gives.
            if (count == 0)
                return;

            fixed (byte* pData = buffer)
            {
                this.crcValue = Module.crc32(crcValue, pData + offset, (uint) count);
                pStreamInfo->next_in  = pData + offset;
                pStreamInfo->avail_in = (uint) count;
                Deflate(Z_NO_FLUSH);
            }
        }

        /// <summary>
        /// Inflates into the buffer until it is full or the zlib stream ends; input that ends
        /// before the zlib stream does is a fault, as is corrupt input.
        /// </summary>
        public override unsafe int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0)
                return 0;

            fixed (byte* pData = buffer, pWork = workData)
            {
                pStreamInfo->next_out  = pData + offset;
                pStreamInfo->avail_out = (uint) count;

                while (pStreamInfo->avail_out > 0)
                {
                    if (pStreamInfo->avail_in == 0)
                    {
                        pStreamInfo->avail_in = (uint) pStream.Read(workData, 0, MAX_BUFFER_SIZE);
                        workDataPos = 0;
                    }
                    pStreamInfo->next_in = pWork + workDataPos;
                    int rc = Module.inflate(pStreamInfo, Z_NO_FLUSH);
                    workDataPos = (int) (pStreamInfo->next_in - pWork);
                    this.bytesIn  = pStreamInfo->total_in;
                    this.bytesOut = pStreamInfo->total_out;

                    if (rc == Z_STREAM_END)
                        break;
                    if (rc != Z_OK)
                        throw Fault(rc);
                }

                int produced = count - (int) pStreamInfo->avail_out;
                this.crcValue = Module.crc32(crcValue, pData + offset, (uint) produced);
                return produced;
            }
        }

        /// <summary>
        /// What zlib has made is already written by Write, so this passes the flush on.
        /// </summary>
        public override void Flush()
        {
            if (pStream != null)
                pStream.Flush();
        }

        /// <summary>
        /// A compressing stream is finished first, then the inner stream is closed and the native
        /// state freed; a second Close does nothing.
        /// </summary>
        public override unsafe void Close()
        {
            if (pStreamInfo != null)
            {
                if (IsWriting() && success)
                    Deflate(Z_FINISH);

                pStream.Close();
                FreeResources();
            }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }     /* CompressionStream */
}   /* Cedar.Compression.Zlib */
