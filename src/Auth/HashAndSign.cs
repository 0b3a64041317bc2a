/*
 * Verifies an RSA signature: loads the key from its XML form and checks a PKCS#1 v1.5 SHA-256
 * signature over the data.
 */
using System.Security.Cryptography;

namespace MilaLia.Core.Auth
{
    public static class HashAndSign
    {
        public static bool VerifySignedHash(byte[] dataToVerify, byte[] signedData, string key)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(key);
                return rsa.VerifyData(dataToVerify, signedData, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
