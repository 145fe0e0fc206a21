/*
 * Implements the RC4 stream cipher as one function for both encryption and decryption, since XOR
 * with the same keystream undoes itself.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class Rc4Cipher
    {
        internal static byte[] Transform( byte[] key, byte[] data )
        {
            if( key == null )
                throw new ArgumentNullException( "key" );
            if( data == null )
                throw new ArgumentNullException( "data" );

            // Key scheduling shuffles the identity permutation by the key, repeating the key
            // cyclically; an empty key makes i % key.Length divide by zero.
            byte[] state = new byte[256];
            for( int i = 0; i < 256; i++ )
                state[i] = (byte)i;

            int j = 0;
            for( int i = 0; i < 256; i++ )
            {
                j = ( j + state[i] + key[i % key.Length] ) & 0xFF;

                byte value = state[i];
                state[i] = state[j];
                state[j] = value;
            }

            byte[] result = new byte[data.Length];
            int first = 0;
            int second = 0;

            // Each step swaps two state entries and XORs one keystream byte into the data. The
            // state is local, so every call starts afresh from the key.
            for( int index = 0; index < data.Length; index++ )
            {
                second = ( second + 1 ) & 0xFF;
                first = ( first + state[second] ) & 0xFF;

                byte value = state[second];
                state[second] = state[first];
                state[first] = value;

                int keyByte = state[( state[second] + state[first] ) & 0xFF];
                result[index] = (byte)( data[index] ^ keyByte );
            }

            return result;
        }
    }
}
