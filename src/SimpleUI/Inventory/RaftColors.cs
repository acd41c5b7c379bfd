using UnityEngine;

namespace SimpleUI.Inventory
{
	public class RaftColors
	{
		/// <summary>
		/// Divides by 256 rather than 255, so each channel is slightly below its byte value;
		/// 189/256 is about 0.738, not 0.741.
		/// </summary>
		public static Color Green = new Color(((float)28)/256f,((float)189)/256f,((float)134)/256f);
		public static Color Yellow = new Color(((float)195)/256f,((float)143)/256f,((float)18)/256f);
		public static Color Red = new Color(((float)158)/256f,((float)11)/256f,((float)15)/256f);
		public static Color White = Color.white;
	}
}
