/*
 * Supplies the Apple data that StoreListener passes to CrossPlatformValidator. IsPopulated is
 * true, so Data always hands the stored bytes, index table and key to a helper and returns its
 * output.
 */
namespace UnityEngine.Purchasing.Security
{
	public class AppleTangle
	{
		private static byte[] data = System.Convert.FromBase64String ("PLACEHOLDER0APPLE0TANGLE0DATA000");
		private static int[] order = new int[] { 44, 8, 8, 25, 58, 48, 35, 22, 32, 16, 30, 19, 12, 39, 42, 32, 29, 17, 49, 56, 25, 59, 47, 55, 31, 46, 58, 42, 39, 33, 48, 44, 38, 38, 46, 50, 53, 49, 58, 44, 44, 54, 45, 55, 50, 46, 52, 57, 48, 59, 59, 57, 54, 57, 59, 56, 59, 59, 59, 59, 60 };
		private static int key = 119;

		public static readonly bool IsPopulated = true;


		public static byte[] Data()
		{
			if (!IsPopulated)
				return null;

			return Obfuscator.DeObfuscate (data, order, key);
		}
	}
}
