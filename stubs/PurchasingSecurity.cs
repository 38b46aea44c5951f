// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). No store key is
// made: GooglePlayTangle and AppleTangle give an empty key, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Always throws: with no key no receipt can be checked, so every one is refused.</summary>
        public IPurchaseReceipt[] Validate(string receipt)
        {
            throw new IAPSecurityException("No store key: receipt refused");
        }
    }
}
