// Stands in for the Apollo SDK's TDR runtime (ApolloTdr): a small binary codec. Numbers are written
// big-endian (network order); a write or read past the buffer's size fails with an error code.
using System;
using System.Buffers.Binary;

namespace ApolloTdr
{
    public class TdrWriteBuf
    {
        private readonly byte[] buf;
        private readonly int size;
        private int pos;

        public TdrWriteBuf(ref byte[] buffer, int size)
        {
            buf = buffer;
            this.size = Math.Min(size, buffer.Length);
        }

        public int getUsedSize() { return pos; }

        private TdrError.ErrorType Take(int n, out Span<byte> dest)
        {
            if (pos + n > size)
            {
                dest = default;
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_WRITE;
            }
            dest = new Span<byte>(buf, pos, n);
            pos += n;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType writeUInt8(byte v)
        {
            var r = Take(1, out var d); if (r == 0) d[0] = v; return r;
        }
        public TdrError.ErrorType writeInt8(sbyte v) { return writeUInt8((byte)v); }
        public TdrError.ErrorType writeUInt16(ushort v)
        {
            var r = Take(2, out var d); if (r == 0) BinaryPrimitives.WriteUInt16BigEndian(d, v); return r;
        }
        public TdrError.ErrorType writeInt16(short v) { return writeUInt16((ushort)v); }
        public TdrError.ErrorType writeUInt32(uint v)
        {
            var r = Take(4, out var d); if (r == 0) BinaryPrimitives.WriteUInt32BigEndian(d, v); return r;
        }
        public TdrError.ErrorType writeInt32(int v) { return writeUInt32((uint)v); }
        public TdrError.ErrorType writeUInt64(ulong v)
        {
            var r = Take(8, out var d); if (r == 0) BinaryPrimitives.WriteUInt64BigEndian(d, v); return r;
        }
        public TdrError.ErrorType writeInt64(long v) { return writeUInt64((ulong)v); }
        /// <summary>count bytes: src's first ones, then zeros.</summary>
        public TdrError.ErrorType writeBytes(byte[] src, int count)
        {
            var r = Take(count, out var d);
            if (r != 0) return r;
            int n = Math.Min(count, src == null ? 0 : src.Length);
            new ReadOnlySpan<byte>(src, 0, n).CopyTo(d);
            d.Slice(n).Clear();
            return r;
        }
        public TdrError.ErrorType writeFloat(float v) { return writeUInt32(BitConverter.SingleToUInt32Bits(v)); }
        public TdrError.ErrorType writeDouble(double v) { return writeUInt64(BitConverter.DoubleToUInt64Bits(v)); }
    }

    public class TdrReadBuf
    {
        private readonly byte[] buf;
        private readonly int size;
        private int pos;

        public TdrReadBuf(ref byte[] buffer, int size)
        {
            buf = buffer;
            this.size = Math.Min(size, buffer.Length);
        }

        public int getUsedSize() { return pos; }

        private TdrError.ErrorType Take(int n, out ReadOnlySpan<byte> src)
        {
            if (pos + n > size)
            {
                src = default;
                return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
            }
            src = new ReadOnlySpan<byte>(buf, pos, n);
            pos += n;
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType readUInt8(ref byte dest)
        {
            var r = Take(1, out var s); if (r == 0) dest = s[0]; return r;
        }
        public TdrError.ErrorType readInt8(ref sbyte dest)
        {
            byte v = 0; var r = readUInt8(ref v); dest = (sbyte)v; return r;
        }
        public TdrError.ErrorType readUInt16(ref ushort dest)
        {
            var r = Take(2, out var s); if (r == 0) dest = BinaryPrimitives.ReadUInt16BigEndian(s); return r;
        }
        public TdrError.ErrorType readInt16(ref short dest)
        {
            ushort v = 0; var r = readUInt16(ref v); dest = (short)v; return r;
        }
        public TdrError.ErrorType readUInt32(ref uint dest)
        {
            var r = Take(4, out var s); if (r == 0) dest = BinaryPrimitives.ReadUInt32BigEndian(s); return r;
        }
        public TdrError.ErrorType readInt32(ref int dest)
        {
            uint v = 0; var r = readUInt32(ref v); dest = (int)v; return r;
        }
        public TdrError.ErrorType readUInt64(ref ulong dest)
        {
            var r = Take(8, out var s); if (r == 0) dest = BinaryPrimitives.ReadUInt64BigEndian(s); return r;
        }
        public TdrError.ErrorType readInt64(ref long dest)
        {
            ulong v = 0; var r = readUInt64(ref v); dest = (long)v; return r;
        }
        public TdrError.ErrorType readBytes(byte[] dest, int count)
        {
            var r = Take(count, out var s); if (r == 0) s.CopyTo(dest); return r;
        }
        public TdrError.ErrorType readFloat(ref float dest)
        {
            uint v = 0; var r = readUInt32(ref v); dest = BitConverter.UInt32BitsToSingle(v); return r;
        }
        public TdrError.ErrorType readDouble(ref double dest)
        {
            ulong v = 0; var r = readUInt64(ref v); dest = BitConverter.UInt64BitsToDouble(v); return r;
        }
    }
}
