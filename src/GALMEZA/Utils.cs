// Plain stand-in: the cipher shared with the billing-verification server is not rebuilt (the server
// isn't either); EncryptCommand passes the bytes through unchanged.
namespace GALMEZA
{
	public static class Utils
	{
		public static byte[] EncryptCommand(byte[] data)
		{
			return data;
		}
	}
}
