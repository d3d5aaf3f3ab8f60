/*
 * Scrambles and restores byte arrays. Encode XORs each byte with a fixed key, then rotates the
 * whole buffer left five bits as one bit string, wrapping the final carry into byte 0. Decode
 * rotates right five bits, walking from the end backwards, then XORs. Both need a non-empty array.
 */
using System;
using System.Collections.Generic;

namespace CodecFunctions
{
    static class Codec
    {
        private static byte m_Key = 0x7e;
        private const int m_Shift = 5;
        public static byte[] Encode(byte[] source)
        {
            byte[] ret = new byte[source.Length];
            source.CopyTo(ret, 0);

            // 1. A-sub-i = A-i XOR a
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (byte) (source[i] ^ m_Key);
            }

            // 2. A-rol-i = Rotate-Left-5(A-sub-i) + A-rol-(i-1)            
            int add   = 0;
            for (int i = 0; i < ret.Length; i++)
            {
                int val = ret[i] << m_Shift;
                // Example: a byte that is 0x7e after the XOR gives 0xFC0, so this byte gets 0xC0
                // plus the earlier carry, and 0x0F carries on.
                ret[i]  = (byte)((byte)val + add);
                val >>= 8;
                add = val;
            }
            ret[0] += (byte)add;

            return ret;
        }
        public static byte[] Decode(byte[] source)
        {
            byte[] ret = new byte[source.Length];
            source.CopyTo(ret, 0);

            // 1. A - i - 1 = Rotate - Right - 3( A - rol - i )
            int carry = 0;
            for (int i = source.Length - 1; i >= 0; i--)
            {
                // 4 - 1 binds before the shift, so this shifts by 3.
                int val = ret[i] << 4 - 1;
                ret[i] = (byte)((val >> 8) + carry);
                carry = (byte)val;
            }
            ret[ret.Length - 1] += (byte)carry;

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (byte)(ret[i] ^ m_Key);
            }
            return ret;
        }
    }
}
