// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): checks a Unity
// IAP receipt on the device. A Google Play receipt validates only when its purchase data carries
// a valid RSA (SHA1) signature by the app's Google Play public key (the DER key given by the game's
// GooglePlayTangle) and names the app's package. App Store receipts are not validated here. Every
// other case throws IAPSecurityException, so without the store's key no receipt ever validates.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;
        private readonly string _appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
            _appBundleId = appBundleId;
        }

        /// <summary>The validated purchases of the receipt; throws IAPSecurityException otherwise.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt = Parse(unityIAPReceipt, "receipt");
            string store = (string)receipt["Store"];
            if (store != "GooglePlay")
            {
                throw new IAPSecurityException("Receipts of store '" + store + "' are not validated");
            }
            return new IPurchaseReceipt[] { ValidateGooglePlay(Parse((string)receipt["Payload"], "payload")) };
        }

        private GooglePlayReceipt ValidateGooglePlay(JObject payload)
        {
            string json = (string)payload["json"];
            string signature = (string)payload["signature"];
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(signature))
            {
                throw new IAPSecurityException("Google Play payload without purchase data or signature");
            }
            if (_googlePublicKey == null || _googlePublicKey.Length == 0)
            {
                throw new IAPSecurityException("No Google Play public key");
            }

            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                throw new IAPSecurityException("Google Play signature is not base64");
            }

            using (RSA rsa = RSA.Create())
            {
                try
                {
                    rsa.ImportSubjectPublicKeyInfo(_googlePublicKey, out _);
                }
                catch (CryptographicException)
                {
                    throw new IAPSecurityException("Invalid Google Play public key");
                }
                if (!rsa.VerifyData(Encoding.UTF8.GetBytes(json), signatureBytes, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                {
                    throw new IAPSecurityException("Google Play signature does not match");
                }
            }

            JObject purchase = Parse(json, "purchase data");
            string packageName = (string)purchase["packageName"];
            if (packageName != _appBundleId)
            {
                throw new IAPSecurityException("Purchase of package '" + packageName + "', not '" + _appBundleId + "'");
            }
            return new GooglePlayReceipt((string)purchase["productId"], (string)purchase["orderId"],
                packageName, (string)purchase["purchaseToken"]);
        }

        private static JObject Parse(string text, string what)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new IAPSecurityException("Empty " + what);
            }
            try
            {
                return JObject.Parse(text);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                throw new IAPSecurityException("The " + what + " is not JSON");
            }
        }
    }
}
