using System;
using System.IO;
using System.Security.Cryptography;

namespace Assets.Scripts.Utils.Store
{
    public class PemKeyLoader
    {
        #region OID
        // encoded OID sequence for PKCS #1 rsaEncryption szOID_RSA_RSA = "1.2.840.113549.1.1.1"
        private static readonly byte[] SeqOid = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
        #endregion

        #region RSA CryptoServiceProvider
        public static RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(byte[] x509Key)
        {
            if (x509Key == null || x509Key.Length == 0)
                return null;

            // --------  Set up stream to decode the asn.1 encoded RSA public key  ------
            MemoryStream mem = new MemoryStream(x509Key);
            BinaryReader binaryReader = new BinaryReader(mem);

            RSACryptoServiceProvider rsaCryptoServiceProvider;

            try
            {

                // ------- read the various parts from The ASN.1 encoded public key ----------
                //------  All encoded keys start with 0x30 0x81 || 0x30 0x82 -------------
                //------  followed by 1 || 2 byte overall length -----------------

                // read the first 2 bytes and set appropriately
                ushort twoBytes = binaryReader.ReadUInt16();
                switch (twoBytes)
                {
                    case 0x8130:
                        binaryReader.ReadByte(); // advance 1 byte
                        break;
                    case 0x8230:
                        binaryReader.ReadInt16(); // advance 2 bytes
                        break;
                    default:
                        return null;
                }

                byte[] seq = binaryReader.ReadBytes(15);
                if (!CompareBytearrays(seq, SeqOid)) //make sure Sequence for OID is correct
                    return null;

                // the encoded key is a BIT STRING
                twoBytes = binaryReader.ReadUInt16();
                switch (twoBytes)
                {
                    case 0x8103:
                        binaryReader.ReadByte(); // advance 1 byte (0x81)
                        break;

                    case 0x8203:
                        binaryReader.ReadInt16(); // advance 2 bytes (0x82xx)
                        break;

                    default:
                        return null;
                }

                byte bt = binaryReader.ReadByte();
                if (bt != 0x00) //expect null byte next
                    return null;

                // again read the follow 2 bytes and set appropriately
                twoBytes = binaryReader.ReadUInt16();
                switch (twoBytes)
                {
                    case 0x8130:
                        binaryReader.ReadByte(); // advance 1 byte
                        break;

                    case 0x8230:
                        binaryReader.ReadInt16(); // advance 2 bytes
                        break;

                    default:
                        return null;
                }

                // reset byte vars as needed for new value type
                twoBytes = binaryReader.ReadUInt16();
                byte lowbyte = 0x00;
                byte highbyte = 0x00;

                switch (twoBytes)
                {
                    case 0x8102: // a single length byte follows
                        lowbyte = binaryReader.ReadByte();
                        break;

                    case 0x8202:
                        // two length bytes follow, most significant first
                        highbyte = binaryReader.ReadByte();
                        lowbyte = binaryReader.ReadByte();
                        break;

                    default:
                        return null;
                }

                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };

                // convert to int so can set length of response to correct # of bytes
                int modsize = BitConverter.ToInt32(modint, 0);

                int firstbyte = binaryReader.PeekChar(); // the modulus may start with a leading 00 byte

                if (firstbyte == 0x00)
                {
                    // skip the leading zero byte
                    binaryReader.ReadByte();
                    modsize -= 1;
                }

                // ------- finally we can read in the public key ---------
                byte[] modulus = binaryReader.ReadBytes(modsize);

                // ------- now need to read in the key exponent which is the last part of the encrypted key ----
                // it will have an integer type 0x02 appended onto front of sequence (again to indicate next part not null byte)
                if (binaryReader.ReadByte() != 0x02)
                    return null;

                int exponentSize = binaryReader.ReadByte();
                byte[] exponent = binaryReader.ReadBytes(exponentSize);


                // ------- create RSACryptoServiceProvider instance --------
                rsaCryptoServiceProvider = new RSACryptoServiceProvider();

                // ------ create RSAParameters to insert key info into RSACryptoServiceProvider instance
                RSAParameters rsaKeyInfo = new RSAParameters { Modulus = modulus, Exponent = exponent };
                rsaCryptoServiceProvider.ImportParameters(rsaKeyInfo);
            }
            finally
            {
                binaryReader.Close();
            }
            
            return rsaCryptoServiceProvider;
        }

        /// <summary>
        /// Compares byte values of 2 arrays return true if same
        /// </summary>
        private static bool CompareBytearrays(System.Collections.Generic.ICollection<byte> a, System.Collections.Generic.IList<byte> b) {
            if (a.Count != b.Count) {
                return false;
            }
            int i = 0;
            foreach (byte c in a) {
                if (c != b[i]) {
                    return false;
                }
                i++;
            }
            return true;
        }
        #endregion

        #region Language-Specific Encoding
        /// <summary>
        /// Get instance of RSACryptoServiceProvider from a base64 encoded x509 public key.
        /// </summary>
        public static RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(string base64EncodedKey) {
            try { return PemKeyLoader.CryptoServiceProviderFromPublicKeyInfo(Convert.FromBase64String(base64EncodedKey)); } catch(FormatException) { }
            return null;
        }
        #endregion
    }
}
