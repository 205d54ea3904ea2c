/*
 * Packs a BitArray into one byte with bit 0 as the lowest bit, so setting only bit 1 gives 2.
 */
using System.Collections;

namespace NavCenterCore.Utils
{
    public static class ByteUtils
    {
        public static byte BitArray2Byte(BitArray bits)
        {
            var bytes = new byte[1];
            bits.CopyTo(bytes, 0);
            return bytes[0];
        }
    }
}
