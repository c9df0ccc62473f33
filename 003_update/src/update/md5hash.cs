/*
 * Computes MD5 digests and formats them as lowercase hex for comparing files. The Hash overloads
 * take a whole array, its first Length bytes, a stream or a file path, and each uses a new hasher
 * per call. FormatHash renders a digest with or without dashes, and the HexaHash helpers combine
 * both steps. The updater compares the formatted hashes of a source file and its copy.
 */
using System.IO;
using System.Security.Cryptography;

namespace update
{
    public class Md5Hash
    {
        public static byte[] Hash(byte[] data)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            return md5Hasher.ComputeHash(data);
        }

        /// <summary>
        /// Hashes only data[0] through data[Length-1]; Length must not exceed the array length.
        /// </summary>
        public static byte[] Hash(byte[] data, int Length)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            return md5Hasher.ComputeHash(data, 0, Length);
        }

        public static byte[] Hash(Stream Flux)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            return md5Hasher.ComputeHash(Flux);
        }

        public static byte[] Hash(string Filename)
        {
            // FileShare.ReadWrite lets the file be hashed while another handle has it open for
            // writing. The stream is closed in finally even when hashing throws.
            Stream Flux = System.IO.File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
                return md5Hasher.ComputeHash(Flux);
            }
            finally
            {
                Flux.Close();
            }
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits: bytes 0x0A, 0xFF give "0aff", or "0a-ff"
        /// when Separated. A 16-byte MD5 digest gives 32 characters, or 47 with dashes.
        /// </summary>
        public static string FormatHash(byte[] Hash, bool Separated)
        {
            if (Separated)
            {
                string hash = "";
                foreach (byte b in Hash)
                    hash += "-" + string.Format("{0:x2}", b);
                return hash.Substring(1);
            }
            else
            {
                string hash = "";
                foreach (byte b in Hash)
                    hash += string.Format("{0:x2}", b);
                return hash;
            }
        }

        public static string HexaHash(byte[] data)
        {
            return FormatHash(Hash(data), false);
        }

        public static string HexaHash(byte[] data, int Len)
        {
            return FormatHash(Hash(data, Len), false);
        }

        public static string SeparatedHexaHash(byte[] data)
        {
            return FormatHash(Hash(data), true);
        }
    }

}
