/*
 * Static colors shared across the UI: green, yellow and red are built from channel values divided
 * by 256, and white is Color.white.
 */
using UnityEngine;

namespace SimpleUI.Inventory
{
	public class RaftColors
	{
		public static Color Green = new Color(28/256f,189/256f,134/256f);
		public static Color Yellow = new Color(195/256f,143/256f,18/256f);
		public static Color Red = new Color(158/256f,11/256f,15/256f);
		public static Color White = Color.white;
	}
}
