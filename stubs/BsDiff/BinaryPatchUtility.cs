// Plain stand-in for the BsDiff library (BsDiff.BinaryPatchUtility): no diff is computed. The patch it
// writes is the new bytes whole, so applying it means taking it as the new data; it is not a bsdiff
// patch and no bsdiff reader accepts it. Its one caller in the game is never called.
using System.IO;

namespace BsDiff
{
    public static class BinaryPatchUtility
    {
        public static void Create(byte[] oldData, byte[] newData, Stream output)
        {
            output.Write(newData, 0, newData.Length);
        }
    }
}
