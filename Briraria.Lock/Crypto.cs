using System.Security.Cryptography;
using System.Text;

namespace Briraria.Lock
{
    /// <summary>
    /// Decrypts the fields of a lock or licence record and checks the record's signature. Only the
    /// public half of the signing key is held here, so records can be checked but not signed.
    /// </summary>
    public static class Crypto
    {
        private const string _publicKey = "<RSAKeyValue><Modulus>iOx9LrR6vH67pPQHHIQM0h+ZOcJCNX6obtFV3CvHxS81PsgM0ABXj2NHSgipANuPKFq/0zMw56ksYLd+ryAeuC7aHpfBHFdqOKrCZosGjMd/2X3FfFf81S4/m8aOjxM54bXVe4brjBM4wMBxrUjXVPYVmohbLI+ARGN4o98dCOBLfuk+5rTfIGmbsTRjc2ARU/60l9JfReHn0xWPCZ5/MsCctvGSYL2OG6xiveL9fNiXTvV7HrSjyjXB9udb0teR386cBpWdN2KQo1WoaJD77kAMWDV+GKtQjH4yDAy/hKQUocb6cnlOlNbDqjFKW0Tn8BIS3oYJ7JYkXGz7N/8S7w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("Briraria.Lock.Rijndael");

        /// <summary>
        /// Rijndael (AES-256, CBC, PKCS7) with key and IV derived from the version string and a
        /// fixed salt; the plain text is big-endian UTF-16. Bytes that do not decrypt throw
        /// CryptographicException, which the readers' callers report as a malformed lock file.
        /// </summary>
        public static string RijendaelDecrypt(byte[] data, string version)
        {
            using (var keys = new Rfc2898DeriveBytes(version, _salt, 1000))
            using (var rijndael = new RijndaelManaged { Key = keys.GetBytes(32), IV = keys.GetBytes(16) })
            using (var decryptor = rijndael.CreateDecryptor())
            {
                return Encoding.BigEndianUnicode.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// True only when signature is the RSA (PKCS#1 v1.5, SHA-256) signature of data under the
        /// public key above. One key serves every version; a signature of the wrong size or form
        /// gives false.
        /// </summary>
        public static bool RSAVerifyData(byte[] data, byte[] signature, string version)
        {
            using (var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false })
            {
                rsa.FromXmlString(_publicKey);
                try
                {
                    return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
        }
    }
}
