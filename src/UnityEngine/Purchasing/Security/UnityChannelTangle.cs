/*
 * Holds the Unity channel slot for CrossPlatformValidator; IsPopulated is false, so Data returns
 * null without using the stored fields.
 */
namespace UnityEngine.Purchasing.Security
{
	public class UnityChannelTangle
	{
		private static byte[] data = System.Convert.FromBase64String (string.Empty);
		private static int[] order = new int[1];
		private static int key = 42;

		public static readonly bool IsPopulated = false;


		public static byte[] Data()
		{
			if (!IsPopulated)
				return null;

			return Obfuscator.DeObfuscate (data, order, key);
		}
	}
}
