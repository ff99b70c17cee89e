// Stand-in for lz4net (namespace LZ4): LZ4Stream compressing or decompressing a stream, handed on
// to K4os.Compression.LZ4.Streams (LZ4 frame format; the save code only needs its own round trip).
using System;
using System.IO;
using K4os.Compression.LZ4;
using K4os.Compression.LZ4.Streams;
using LZ4Stream_K4os = K4os.Compression.LZ4.Streams.LZ4Stream;

namespace LZ4
{
    public enum LZ4StreamMode { Compress, Decompress }

    [Flags]
    public enum LZ4StreamFlags
    {
        None = 0,
        InteractiveRead = 1,
        HighCompression = 2,
        IsolateInnerStream = 4,
        Default = None
    }

    public class LZ4Stream : Stream
    {
        readonly Stream inner;
        readonly LZ4StreamMode mode;

        public LZ4Stream(Stream innerStream, LZ4StreamMode compressionMode,
            LZ4StreamFlags compressionFlags = LZ4StreamFlags.Default, int blockSize = 1024 * 1024)
        {
            mode = compressionMode;
            // InteractiveRead is ignored, and this writes the LZ4 frame format rather than
            // lz4net's own chunk format, so streams made by lz4net do not decode through this
            // class.
            bool leaveOpen = (compressionFlags & LZ4StreamFlags.IsolateInnerStream) != 0;
            if (compressionMode == LZ4StreamMode.Compress)
            {
                var settings = new LZ4EncoderSettings
                {
                    CompressionLevel = (compressionFlags & LZ4StreamFlags.HighCompression) != 0 ? LZ4Level.L09_HC : LZ4Level.L00_FAST,
                    BlockSize = blockSize
                };
                inner = LZ4Stream_K4os.Encode(innerStream, settings, leaveOpen);
            }
            else
            {
                inner = LZ4Stream_K4os.Decode(innerStream, new LZ4DecoderSettings(), leaveOpen);
            }
        }

        public override bool CanRead => mode == LZ4StreamMode.Decompress;
        public override bool CanSeek => false;
        public override bool CanWrite => mode == LZ4StreamMode.Compress;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
