/*
 * Encodes the bytes written to it as Base64 text into an inner stream, or decodes Base64 text read
 * from that stream. The option given at construction fixes the direction. A single buffer,
 * workData, holds output while encoding and input while decoding. bitSelect and lastBits carry a
 * half-finished group from one call to the next, so a group may be split across Write or Read
 * calls. Close pads and writes the last group before it closes the inner stream.
 */
namespace Cedar.Compression.Zlib
{
    using System.Runtime.InteropServices;


    public enum Base64Options
    {
        Encode          = 0,
        Decode          = 1
    }   /* Base64Options */

    public partial class Base64Stream:  System.IO.Stream
    {
        /// <summary>
        /// PutChar writes this buffer out once more than MAX_BUFFER_SIZE - 3 bytes are used. One
        /// PutChar adds at most three bytes (CRLF plus a character), so it can never overrun.
        /// </summary>
        private const int            MAX_BUFFER_SIZE = 4000;
        private const int            MAX_LINE_LEN  = 76;

        /// <summary>
        /// The 64-character alphabet, indexed by a 6-bit value. Read looks characters up in reverse
        /// with Array.IndexOf, which gives -1 for anything outside the alphabet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct CharMap
        {
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U1, SizeConst = 64)]
            public byte[] values;
        }

        private static   CharMap     charMap;

        private System.IO.Stream     pStream;
        private Base64Options        base64Opt;

        /// <summary>
        /// workDataPos is the next free byte while encoding and the next unread byte while
        /// decoding. workDataReadLen is how many bytes the last inner Read supplied.
        /// </summary>
        private byte[]               workData;
        private int                  workDataPos;
        private int                  lineLen;
        private int                  workDataReadLen;
        /// <summary>
        /// When encoding, this counts the bytes of the current 3-byte group (0 to 2). When
        /// decoding, it counts the characters of the current 4-character group (0 to 3).
        /// </summary>
        private int                  bitSelect;
        private byte                 lastBits;
        /// <summary>
        /// This is set by '=' or by an inner Read that returns 0. Once it is set, every later Read
        /// returns 0.
        /// </summary>
        private bool                 foundEndOfData;

        private bool IsReading()
        {
            return (base64Opt == Base64Options.Decode);
        }


        private bool IsWriting()
        {
            return (base64Opt == Base64Options.Encode);
        }


        public Base64Stream(System.IO.Stream stream,
                            Base64Options option)
        {
            this.pStream            = stream;
            this.base64Opt          = option;
            this.workData           = new byte[MAX_BUFFER_SIZE];
            this.workDataPos        = 0;
            this.lineLen            = 0;
            this.workDataReadLen    = 0;
            this.bitSelect = 0;
            this.lastBits = 0x00;
            this.foundEndOfData = false;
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

        /// <summary>
        /// When encoding, pending output is flushed into the inner stream before it is closed; a
        /// null inner stream, as after a first Close, makes this a no-op.
        /// </summary>
        public override void Close()
        {
            if (pStream != null)
            {
                if (IsWriting())
                {
                    Flush();
                    pStream.Flush();
                }

                pStream.Close();
                pStream = null;
            }
        }

        public void CloseStream()
        {
            Close();
        }
    }     /* Base64Stream */
}   /* Cedar.Compression.Zlib */
