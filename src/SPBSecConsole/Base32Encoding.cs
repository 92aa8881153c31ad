using System.Text;

namespace SPBSecConsole
{
    /// <summary>
    /// Base32 of RFC 4648 (alphabet A-Z2-7, upper case), padded with '=' to a multiple of eight
    /// characters, as the otpauth secret of a token is written.
    /// </summary>
    public static class Base32Encoding
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string ToString(byte[] input)
        {
            StringBuilder result = new StringBuilder((input.Length + 4) / 5 * 8);
            int buffer = 0;
            int bits = 0;

            // Each byte adds eight bits to the buffer; every full group of five becomes a character.
            foreach (byte b in input)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    result.Append(Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }

            // The last bits are padded with zeros on the right.
            if (bits > 0)
            {
                result.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            }

            while (result.Length % 8 != 0)
            {
                result.Append('=');
            }
            return result.ToString();
        }
    }
}
