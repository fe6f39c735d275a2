using System.IO.Hashing;
using System.Linq;

namespace IDUtils
{
    /// <summary>
    /// CRC of data, which lets the cloud wrappers skip an upload that the cloud already holds.
    /// </summary>
    public class UtilFile
    {
        public static byte[] GetCRC(byte[] tData)
        {
            return Crc32.Hash(tData);
        }

        /// <summary>
        /// Equal only when both CRCs are given and match, so a missing CRC never skips an upload.
        /// </summary>
        public static bool CompareCRC(byte[] tCRC1, byte[] tCRC2)
        {
            return (tCRC1 != null) && (tCRC2 != null) && (tCRC1.SequenceEqual(tCRC2) == true);
        }
    }
}
