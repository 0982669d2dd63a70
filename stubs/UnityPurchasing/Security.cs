// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): the validator refuses every
// receipt and the obfuscator decodes nothing.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id are dropped. Unity IAP's validator keeps them to check each
        /// receipt's signature.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Debug.Log("IAP: receipt refused");
            throw new IAPSecurityException("Receipt refused");
        }
    }

    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            return new byte[0];
        }
    }
}
