/// <summary>
/// Computes an 8-bit CRC with a table built once from polynomial 0xD5, using initial value zero, no
/// reflection and no final XOR.
/// </summary>
internal static class Crc8Calculator
{
    private static readonly byte[] Table = CreateTable();

    public static byte Compute(byte[] data)
    {
        byte crc = 0;
        // Null and empty input both yield 0.
        if (data == null || data.Length == 0)
        {
            return crc;
        }
        foreach (byte value in data)
        {
            crc = Table[crc ^ value];
        }
        return crc;
    }

    private static byte[] CreateTable()
    {
        byte[] table = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            int current = i;
            for (int bit = 0; bit < 8; bit++)
            {
                // Bits shifted above bit 7 never feed back into the low byte, and the (byte) cast
                // below drops them, acting as the implicit x^8 term.
                if ((current & 0x80) != 0)
                {
                    current = (current << 1) ^ 0xD5;
                }
                else
                {
                    current <<= 1;
                }
            }
            table[i] = (byte)current;
        }
        return table;
    }
}
