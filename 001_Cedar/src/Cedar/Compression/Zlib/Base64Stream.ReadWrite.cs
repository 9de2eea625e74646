namespace Cedar.Compression.Zlib
{
    using System;

    public partial class Base64Stream
    {
        static Base64Stream()
        {
            charMap.values = System.Text.Encoding.ASCII.GetBytes(
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/");
        }

        /// <summary>
        /// Puts one encoded character into workData, starting a new line with CRLF once the line
        /// holds MAX_LINE_LEN characters, and writes workData out before it can overflow.
        /// </summary>
        private void PutChar(byte value)
        {
            if (lineLen == MAX_LINE_LEN)
            {
                workData[workDataPos++] = (byte) '\r';
                workData[workDataPos++] = (byte) '\n';
                lineLen = 0;
            }
            workData[workDataPos++] = value;
            lineLen++;

            if (workDataPos > MAX_BUFFER_SIZE - 3)
            {
                pStream.Write(workData, 0, workDataPos);
                workDataPos = 0;
            }
        }

        /// <summary>
        /// Encodes three bytes into four characters; bitSelect counts the bytes of the group seen
        /// so far and lastBits holds the bits that wait for the next character.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                byte value = buffer[i];
                switch (bitSelect)
                {
                    case 0:
                        PutChar(charMap.values[value >> 2]);
                        lastBits = (byte) ((value & 0x03) << 4);
                        bitSelect = 1;
                        break;
                    case 1:
                        PutChar(charMap.values[lastBits | (value >> 4)]);
                        lastBits = (byte) ((value & 0x0f) << 2);
                        bitSelect = 2;
                        break;
                    default:
                        PutChar(charMap.values[lastBits | (value >> 6)]);
                        PutChar(charMap.values[value & 0x3f]);
                        bitSelect = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Encodes the one or two bytes left of a group with '=' padding, then writes workData
        /// into the inner stream.
        /// </summary>
        public override void Flush()
        {
            if (IsWriting())
            {
                if (bitSelect != 0)
                {
                    PutChar(charMap.values[lastBits]);
                    PutChar((byte) '=');
                    if (bitSelect == 1)
                        PutChar((byte) '=');
                    bitSelect = 0;
                }
                pStream.Write(workData, 0, workDataPos);
                workDataPos = 0;
            }
        }

        /// <summary>
        /// Decodes four characters into three bytes, passing over line breaks and anything else
        /// outside the alphabet; the data ends at '=' or at the end of the inner stream.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int produced = 0;

            while (produced < count && !foundEndOfData)
            {
                if (workDataPos == workDataReadLen)
                {
                    workDataReadLen = pStream.Read(workData, 0, MAX_BUFFER_SIZE);
                    workDataPos = 0;
                    foundEndOfData = (workDataReadLen == 0);
                    continue;
                }

                byte c = workData[workDataPos++];
                int value = Array.IndexOf(charMap.values, c);
                if (c == (byte) '=')
                {
                    foundEndOfData = true;
                }
                else if (value >= 0)
                {
                    if (bitSelect != 0)
                        buffer[offset + produced++] = (byte) (lastBits | (value >> (6 - 2 * bitSelect)));
                    lastBits = (byte) (value << (2 + 2 * bitSelect));
                    bitSelect = (bitSelect + 1) % 4;
                }
            }

            return produced;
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
    }     /* Base64Stream */
}   /* Cedar.Compression.Zlib */
