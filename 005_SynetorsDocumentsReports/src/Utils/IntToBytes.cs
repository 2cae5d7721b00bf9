/*
 * Overlays an int and its four bytes on the same memory, with b0 the lowest-addressed byte: on a
 * little-endian machine, 0x01020304 gives b0 = 0x04.
 */
using System.Runtime.InteropServices;

namespace Synetors.Documents.Reports.Utils
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct IntToBytes
    {
        [FieldOffset(0)]
        public int i32;
        [FieldOffset(0)]
        public byte b0;
        [FieldOffset(1)]
        public byte b1;
        [FieldOffset(2)]
        public byte b2;
        [FieldOffset(3)]
        public byte b3;

        public IntToBytes(int _value)
        {
            // A struct constructor must assign every field; the overlapping write that follows
            // decides the final value.
            b0 = b1 = b2 = b3 = 0;
            i32 = _value;
        }
        public IntToBytes(byte _b0, byte _b1, byte _b2, byte _b3)
        {
            i32 = 0;
            b0 = _b0;
            b1 = _b1;
            b2 = _b2;
            b3 = _b3;
        }
    }
}
