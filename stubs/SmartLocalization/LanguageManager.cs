// Stand-in for Smart Localization: src/ imports the namespace (using SmartLocalization;) and calls nothing in
// it (the game reads its texts through its own DocmData), so the stand-in only declares the namespace,
// through the library's manager class.
namespace SmartLocalization
{
	public class LanguageManager
	{
	}
}
