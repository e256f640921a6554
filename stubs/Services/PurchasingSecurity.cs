// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and its generated tangles
// (GooglePlayTangle, AppleTangle): nothing is decoded; only receipts this stand-in store issued validate.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			string product;
			if (unityIAPReceipt == null || !UnityPurchasing.issued.TryGetValue(unityIAPReceipt, out product))
				throw new IAPSecurityException("Invalid receipt");
			return new IPurchaseReceipt[] { new GooglePlayReceipt { productID = product } };
		}
	}

	public class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}
