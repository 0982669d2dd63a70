/*
 * Holds the Google Play data passed to CrossPlatformValidator; with IsPopulated true, Data always
 * runs the stored bytes, index table and key through the helper.
 */
namespace UnityEngine.Purchasing.Security
{
	public class GooglePlayTangle
	{
		private static byte[] data = System.Convert.FromBase64String ("PLACEHOLDER0GOOGLE0PLAY0TANGLE00");
		private static int[] order = new int[] { 10, 2, 3, 7, 13, 12, 10, 9, 10, 9, 11, 11, 12, 13, 14 };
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
