/*
 * Exercises the check of Android purchase signatures and a Newtonsoft contract resolver. Each test
 * generates its own RSA key, encodes it in base64 as SubjectPublicKeyInfo and signs the purchase
 * JSON with SHA-1 and PKCS#1 v1.5, the form AndroidIAPSecurity.Verify accepts, then checks that a
 * change to the JSON, the key or the key's encoding is refused. Purchases fed through the billing
 * callback with a signature that can't verify must leave coins and flags unchanged. The nested
 * Account class keeps its state in private members, so only a resolver that includes them can
 * round-trip it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Utils.Store;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class SecurityTests : GameTest
    {
        [Theory]
        [InlineData(1024)] // lengths in one byte: 0x30 0x81 ...
        [InlineData(2048)] // lengths in two bytes: 0x30 0x82 ...
        public void APurchaseVerifiesOnlyWithItsOwnKeyAndJson(int bits)
        {
            using RSA rsa = RSA.Create(bits);
            string key = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
            const string json = "{\"productId\":\"removeads\"}";
            string signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

            Assert.True(AndroidIAPSecurity.Verify(json, signature, key));
            // The same signature over a changed product id must fail.
            Assert.False(AndroidIAPSecurity.Verify(json.Replace("removeads", "premium"), signature, key));

            using RSA other = RSA.Create(bits);
            // A valid signature checked against another key must fail.
            Assert.False(AndroidIAPSecurity.Verify(json, signature, Convert.ToBase64String(other.ExportSubjectPublicKeyInfo())));
        }

        [Fact]
        public void AMalformedKeyRefuses()
        {
            using RSA rsa = RSA.Create(2048);
            byte[] key = rsa.ExportSubjectPublicKeyInfo();
            const string json = "{}";
            string signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

            byte[] wrongAlgorithm = (byte[])key.Clone();
            wrongAlgorithm[14] ^= 0x01; // inside the rsaEncryption OID
            // The loader gives null for a key of another algorithm rather than throwing.
            Assert.Null(PemKeyLoader.CryptoServiceProviderFromPublicKeyInfo(wrongAlgorithm));
            Assert.False(AndroidIAPSecurity.Verify(json, signature, Convert.ToBase64String(wrongAlgorithm)));
            // A truncated key and text that isn't a key are refused without an exception.
            Assert.False(AndroidIAPSecurity.Verify(json, signature, Convert.ToBase64String(key, 0, key.Length / 2)));
            Assert.False(AndroidIAPSecurity.Verify(json, signature, "YOUR_GOOGLE_PLAY_LICENSE_KEY"));
        }

        [Fact]
        public void ThePlaceholderKeyRefusesAPaidPurchase()
        {
            int coins = Data.Coins;
            // ProductId gives the game's product id for each key, so both paid products take the
            // purchase path.
            foreach (string sku in new[] { ProductId("RemoveAdsId"), ProductId("PremiumId") })
            {
                AndroidInAppPurchaseManager.ActionProductPurchased(new BillingResult
                {
                    IsSuccess = true,
                    Purchase = new GooglePurchaseTemplate { SKU = sku, OriginalJson = "{}", Signature = "c2ln" }
                });
            }
            Wait(1);

            // The log line shows the purchase reached the game's handler, so the unchanged flags
            // come from the failed check.
            Assert.Contains("Purchased Responce", Output.ToString()); // the game's handler took the answer
            Assert.False(Data.NoAdsBought);
            Assert.False(Data.IsPremiumVersion);
            Assert.Equal(coins, Data.Coins);
        }

        private class Account
        {
            private int _balance;
            private readonly List<string> _history = new List<string>();

            /// <summary>
            /// The parameterless constructor lets the deserializer create the object before filling
            /// its private members.
            /// </summary>
            public Account()
            {
            }

            public Account(string owner, int balance)
            {
                Owner = owner;
                _balance = balance;
                _history.Add("open");
            }

            /// <summary>
            /// A private setter and a getter-only property expose nothing the default resolver can
            /// write.
            /// </summary>
            public string Owner { get; private set; }

            public int Balance
            {
                get { return _balance; }
            }

            public string History
            {
                get { return string.Join(",", _history); }
            }
        }

        [Fact]
        public void ThePrivateStateResolverRoundTripsPrivateMembers()
        {
            // The resolver adds private members to the contract so they are written and read back.
            JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new IncludePrivateStateContractResolver() };

            string json = JsonConvert.SerializeObject(new Account("ann", 42), settings);
            Account back = JsonConvert.DeserializeObject<Account>(json, settings);

            Assert.Equal("ann", back.Owner);
            Assert.Equal(42, back.Balance);
            Assert.Equal("open", back.History);
            // The default settings leave the balance field at 0.
            Assert.Equal(0, JsonConvert.DeserializeObject<Account>(json).Balance); // without it the private field is lost
        }
    }
}
