/*
 * Holds the app's fixed colors as static properties, each built from alpha, red, green and blue
 * components.
 */
using System.Drawing;
// ReSharper disable UnusedMember.Global
// ReSharper disable once CheckNamespace

namespace Selnotor.BusinessLayer.MvxAddons
{
	/// <summary>
	/// Class that contains the colors used throughout the app in one consistent way
	/// </summary>
	public static class ThemeColors
	{
        /// <summary>
        /// Each property is expression-bodied, so every read calls Color.FromArgb again; alpha 255
        /// on all of them makes every color fully opaque.
        /// </summary>
        public static Color TintColor => Color.FromArgb(255, 0, 122, 255);
        /// <summary>
        /// 0xFF on each channel equals 255, so this yields the same value as WhiteColor.
        /// </summary>
        public static Color PrimaryColor => Color.FromArgb(255, 0xFF, 0xFF, 0xFF);
        public static Color LoginGradiantColorTop => Color.FromArgb(255, 205, 220, 57);
        public static Color LoginGradiantColorBottom => Color.FromArgb(255, 205, 220, 57);
        public static Color InfoColor => Color.FromArgb(255, 76, 192, 193);
		public static Color SuccessColor => Color.FromArgb(255, 129, 186, 83);
		public static Color DangerColor => Color.FromArgb(255, 250, 85, 66);
		public static Color WarningColor => Color.FromArgb(255, 255, 195, 51);
		public static Color WhiteColor => Color.FromArgb(255, 255, 255, 255);
		public static Color DarkColor => Color.FromArgb(255, 46, 62, 78);
		public static Color LightColor => Color.FromArgb(255, 241, 241, 241);
		public static Color MutedColor => Color.FromArgb(255, 151, 151, 151);
		public static Color CalendarBackgroundColor => Color.FromArgb(255, 247, 247, 247);
		public static Color IosNavigationBarBackgroundColor => Color.FromArgb(255, 242, 242, 242);
		public static Color IosNavigationBarSeparatorColor => Color.FromArgb(255, 194, 194, 194);
        public static Color SelnotorBlueColor => Color.FromArgb(255, 0, 173, 238);
    }
}
