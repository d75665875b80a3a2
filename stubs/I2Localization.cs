// Stand-in for I2 Localization, written for this project from what it calls; not that library's code.
namespace I2.Loc {
	public static class LocalizationManager {
		public static string CurrentLanguage;
	}
}
