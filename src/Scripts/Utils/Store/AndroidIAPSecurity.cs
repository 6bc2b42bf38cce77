using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts.Utils.Store
{
    public class AndroidIAPSecurity
    {
        /// <summary>
        /// Checks a Google Play purchase: signature is the base64 RSA/SHA1 signature of json made
        /// with the private half of base64Key (a base64 X.509 public key). False when the key or the
        /// signature can't be read.
        /// </summary>
        public static bool Verify(string json, string signature, string base64Key)
        {
            try
            {
                RSACryptoServiceProvider provider = PemKeyLoader.CryptoServiceProviderFromPublicKeyInfo(Convert.FromBase64String(base64Key));
                return provider != null && provider.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
