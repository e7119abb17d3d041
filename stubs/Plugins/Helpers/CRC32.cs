// Stands in for the CRC32 helper the promo-code check uses: the CRC-32 (IEEE) of a string's UTF-8 bytes, computed by
// System.IO.Hashing.Crc32.
using System.Text;
using System.IO.Hashing;

public class CRC32
{
    public uint GetCrc32(string text)
    {
        return Crc32.HashToUInt32(Encoding.UTF8.GetBytes(text ?? ""));
    }
}
