/*
 * Presents the bytes of a kernel object as a seekable System.IO.Stream. Every length query, read,
 * write and resize goes through the KernelObject property, which attaches the object through
 * m_Reference on each access and throws ObjectDisposedException once that reference is null. The
 * only state kept in this class between calls is the cursor m_Position, which Read, Write, Seek
 * and SetLength move or clamp.
 */
using System;
using System.IO;
using VNPI;

namespace Caldezo.Runtime
{
    /// <summary>
    /// The bytes of a kernel stream object.
    /// </summary>
    public partial class Stream
    {
        /// <summary>
        /// Shared cursor of Read, Write and Seek; the Position setter and Seek store it without
        /// checking it against Length.
        /// </summary>
        internal long m_Position;

        public event EventHandler Disposing;

        protected override void Dispose(bool disposing)
        {
            // Raised only for an explicit Dispose and not from a finalizer, and before the base
            // disposal runs.
            if (disposing && Disposing != null) Disposing(this, EventArgs.Empty);
            base.Dispose(disposing);
        }

        internal unsafe KernelObject KernelObject
        {
            get
            {
                if (m_Reference == null) throw new ObjectDisposedException(GetType().Name);
                // Attached afresh on every access, so no kernel object is cached between calls.
                return KernelObject.FromPointer(m_Reference.AttachObject());
            }
        }

        public override bool CanRead => m_Reference != null;
        public override bool CanSeek => m_Reference != null;
        public override bool CanWrite => m_Reference != null;
        public override long Length => KernelObject.Data.Length;

        public override long Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] data = KernelObject.Data;
            // Copies what remains, never less than zero: with 10 bytes, position 8 and count 5 it
            // copies 2; at position 12 it gets min(5, -2) = -2, clamped to 0.
            int n = (int)Math.Max(0, Math.Min(count, data.Length - m_Position));
            Array.Copy(data, m_Position, buffer, offset, n);
            m_Position += n;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            KernelObject.Write(m_Position, buffer, offset, count);
            m_Position += count;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: m_Position = offset; break;
                case SeekOrigin.Current: m_Position += offset; break;
                // Relative to the current length: with Length 10 and offset -3 the cursor becomes
                // 7.
                case SeekOrigin.End: m_Position = Length + offset; break;
            }
            return m_Position;
        }

        public override void SetLength(long value)
        {
            KernelObject.SetLength(value);
            // Shrinking below the cursor pulls it back to the new end; growing leaves it in place.
            m_Position = Math.Min(m_Position, value);
        }
    }
}
