using System;
using System.IO;

namespace CloudStorageService
{
    /// <summary>
    /// A read-only view of the next length bytes of a stream, from its current position: a
    /// chunk of a larger upload. Reading moves the underlying stream on; disposing the view
    /// leaves the underlying stream open.
    /// </summary>
    public class Substream : Stream
    {
        readonly Stream _baseStream;
        readonly long _length;
        long _position;

        public Substream(Stream baseStream, long length)
        {
            if (baseStream == null)
                throw new ArgumentNullException(nameof(baseStream));
            _baseStream = baseStream;
            _length = length;
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return false; } }

        public override long Length { get { return _length; } }

        public override long Position
        {
            get { return _position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long left = _length - _position;
            if (left <= 0)
                return 0;
            int read = _baseStream.Read(buffer, offset, (int)Math.Min(count, left));
            _position += read;
            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
