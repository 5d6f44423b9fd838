/*
 * Serves 33 strings from one byte table. The static constructor transforms every byte of
 * encodedBytes in place, once, before any member is used. Each GetStringN getter decodes its fixed
 * slice as UTF-8 the first time it is called and stores the result in stringCache, so later calls
 * return the stored string. The slices are contiguous: each one starts exactly where the previous
 * one ends, from offset 0 up to byte 553.
 */
#pragma warning disable
using System.Runtime.InteropServices;
using System.Text;
namespace Resources
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class ResourceStrings
    {
        /// <summary>
        /// Offset and length count bytes, not characters, so a slice with multi-byte UTF-8 text
        /// yields fewer characters than its length. Storing the result in the cache slot means
        /// later calls skip decoding.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            string value = Encoding.UTF8.GetString(encodedBytes, offset, length);
            stringCache[index] = value;
            return value;
        }
        /// <summary>
        /// Holds the bytes after the static constructor has transformed them; Decode reads them
        /// only in that state, because the runtime runs the static constructor before any static
        /// member is used.
        /// </summary>
        internal static byte[] encodedBytes;
        /// <summary>
        /// One slot per getter, GetString0 through GetString32; a null slot means the string has
        /// not been decoded yet.
        /// </summary>
        internal static string[] stringCache;
        public static string GetString0()
        {
            // The ?? operator decodes only on a cache miss. GetString0 covers bytes 0 to 27, so
            // GetString1 starts at 28 (0 + 28), and every later offset is the previous offset plus
            // the previous length.
            return stringCache[0] ?? Decode(0, 0, 28);
        }

        public static string GetString1()
        {
            return stringCache[1] ?? Decode(1, 28, 12);
        }

        public static string GetString2()
        {
            return stringCache[2] ?? Decode(2, 40, 0);
        }

        public static string GetString3()
        {
            return stringCache[3] ?? Decode(3, 40, 15);
        }

        public static string GetString4()
        {
            return stringCache[4] ?? Decode(4, 55, 18);
        }

        public static string GetString5()
        {
            return stringCache[5] ?? Decode(5, 73, 12);
        }

        public static string GetString6()
        {
            return stringCache[6] ?? Decode(6, 85, 2);
        }

        public static string GetString7()
        {
            return stringCache[7] ?? Decode(7, 87, 21);
        }

        public static string GetString8()
        {
            return stringCache[8] ?? Decode(8, 108, 7);
        }

        public static string GetString9()
        {
            return stringCache[9] ?? Decode(9, 115, 18);
        }

        public static string GetString10()
        {
            return stringCache[10] ?? Decode(10, 133, 12);
        }

        public static string GetString11()
        {
            return stringCache[11] ?? Decode(11, 145, 21);
        }

        public static string GetString12()
        {
            return stringCache[12] ?? Decode(12, 166, 21);
        }

        public static string GetString13()
        {
            return stringCache[13] ?? Decode(13, 187, 12);
        }

        public static string GetString14()
        {
            return stringCache[14] ?? Decode(14, 199, 21);
        }

        public static string GetString15()
        {
            return stringCache[15] ?? Decode(15, 220, 12);
        }

        public static string GetString16()
        {
            return stringCache[16] ?? Decode(16, 232, 42);
        }

        public static string GetString17()
        {
            return stringCache[17] ?? Decode(17, 274, 2);
        }

        public static string GetString18()
        {
            return stringCache[18] ?? Decode(18, 276, 1);
        }

        public static string GetString19()
        {
            return stringCache[19] ?? Decode(19, 277, 7);
        }

        public static string GetString20()
        {
            return stringCache[20] ?? Decode(20, 284, 58);
        }

        public static string GetString21()
        {
            return stringCache[21] ?? Decode(21, 342, 10);
        }

        public static string GetString22()
        {
            return stringCache[22] ?? Decode(22, 352, 15);
        }

        public static string GetString23()
        {
            return stringCache[23] ?? Decode(23, 367, 16);
        }

        public static string GetString24()
        {
            return stringCache[24] ?? Decode(24, 383, 1);
        }

        public static string GetString25()
        {
            return stringCache[25] ?? Decode(25, 384, 11);
        }

        public static string GetString26()
        {
            return stringCache[26] ?? Decode(26, 395, 15);
        }

        public static string GetString27()
        {
            return stringCache[27] ?? Decode(27, 410, 38);
        }

        public static string GetString28()
        {
            return stringCache[28] ?? Decode(28, 448, 38);
        }

        public static string GetString29()
        {
            return stringCache[29] ?? Decode(29, 486, 46);
        }

        public static string GetString30()
        {
            return stringCache[30] ?? Decode(30, 532, 4);
        }

        public static string GetString31()
        {
            return stringCache[31] ?? Decode(31, 536, 16);
        }

        public static string GetString32()
        {
            return stringCache[32] ?? Decode(32, 552, 1);
        }

        static ResourceStrings()
        {
            // Allocates 33 slots, which matches the number of getters.
            stringCache = new string[33];
            encodedBytes = new byte[]{209, 208, 136, 225, 199, 217, 201, 141, 159, 131, 219, 145, 219, 139, 132, 243, 211, 222, 207, 153, 131, 159, 199, 140, 207, 147, 205, 204, 248, 195, 198, 212, 238, 238, 221, 249, 234, 238, 248, 232, 103, 12, 17, 102, 8, 55, 98, 19, 42, 124, 17, 17, 120, 3, 48, 123, 4, 35, 119, 24, 30, 113, 8, 57, 14, 83, 99, 1, 83, 82, 8, 85, 79, 7, 88, 106, 14, 90, 89, 13, 69, 96, 29, 67, 88, 207, 217, 27, 100, 67, 23, 120, 126, 17, 104, 89, 46, 115, 67, 33, 115, 114, 41, 99, 78, 37, 72, 81, 247, 247, 244, 235, 234, 235, 253, 63, 72, 111, 59, 84, 90, 53, 76, 125, 51, 121, 93, 61, 137, 174, 204, 145, 131, 202, 130, 164, 202, 128, 165, 201, 153, 188, 193, 159, 156, 221, 174, 137, 217, 182, 180, 219, 174, 159, 213, 159, 191, 223, 151, 176, 239, 165, 132, 239, 134, 159, 234, 155, 178, 228, 137, 137, 224, 155, 168, 225, 162, 144, 240, 164, 163, 250, 184, 172, 250, 167, 181, 248, 145, 154, 242, 131, 218, 143, 208, 226, 134, 210, 209, 139, 244, 211, 135, 232, 238, 129, 248, 201, 159, 213, 241, 145, 221, 250, 153, 217, 195, 155, 196, 212, 159, 240, 249, 147, 220, 251, 173, 231, 199, 167, 239, 200, 109, 13, 52, 51, 39, 35, 33, 16, 42, 63, 57, 45, 59, 45, 103, 62, 61, 62, 32, 62, 56, 50, 58, 33, 133, 222, 216, 205, 207, 219, 201, 218, 203, 205, 196, 206, 209, 137, 220, 196, 215, 215, 254, 139, 155, 143, 146, 141, 156, 131, 158, 129, 229, 216, 210, 193, 253, 234, 250, 236, 210, 194, 229, 238, 240, 236, 243, 238, 224, 243, 216, 210, 243, 245, 252, 246, 233, 236, 192, 222, 231, 225, 226, 244, 248, 227, 194, 240, 152, 152, 129, 134, 128, 179, 185, 131, 139, 141, 147, 149, 135, 139, 136, 185, 180, 175, 138, 152, 154, 154, 178, 137, 128, 146, 148, 148, 216, 146, 140, 144, 131, 165, 187, 189, 175, 163, 160, 129, 173, 160, 161, 181, 175, 168, 170, 139, 142, 169, 185, 189, 187, 128, 143, 184, 166, 166, 160, 255, 179, 175, 177, 251, 4, 72, 71, 68, 94, 93, 73, 94, 81, 70, 68, 79, 67, 80, 80, 74, 84, 72, 87, 95, 74, 17, 86, 78, 93, 93, 83, 94, 69, 67, 65, 71, 107, 37, 102, 108, 121, 123, 99, 99, 113, 108, 102, 117, 40, 109, 119, 106, 116, 53, 124, 117, 114, 49, 127, 114, 127, 99, 98, 116, 101, 100, 113, 113, 17, 91, 21, 86, 24, 10, 30, 30, 11, 12, 14, 92, 29, 86, 25, 67, 10, 26, 27, 18, 42, 6, 12, 24, 79, 65, 64, 65, 64, 81, 39, 26, 63, 57, 43, 44, 115, 126, 36, 57, 54, 51, 51, 123, 105, 104, 49, 36, 46, 117, 62, 58, 45, 60, 114, 62, 61, 62, 127, 51, 36, 56, 63, 48, 216, 218, 221, 200, 192, 219, 131, 251, 199, 209, 211, 200, 201, 201, 139, 230, 210, 222, 219, 210, 144, 221, 221, 214, 157, 224, 144, 158, 255, 249, 231, 225, 203, 199, 196, 205, 199, 221, 177, 175, 160};
            for (int index = 0; index < encodedBytes.Length; index++)
            {
                // XORs each byte with its index and with 170, then keeps the low 8 bits through
                // the byte cast. For example, at index 300 the mask is (300 ^ 170) & 0xFF = 0x2C ^
                // 0xAA = 0x86.
                encodedBytes[index] = (byte)(encodedBytes[index] ^ index ^ 170);
            }
        }
    }
}
