using System.Globalization;
using System.IO;
using DAP.Localization;
using Xunit;

namespace DAP.Tests
{
    /// <summary>
    /// The DAP_WPF shell's pieces that run without WPF. The app itself (window, web bridge, dispatchers) loads WPF and
    /// WebView2 types, which Mono does not have, so only the texts its toolbar and messages are translated with are tested.
    /// </summary>
    public class WpfShellTests
    {
        [Fact]
        public void LanguageManagerGivesTheUsersLanguageElseTheTextTheCallerPasses()
        {
            // The French file sits next to the assembly and is named for the two-letter language
            // code.
            string file = Path.Combine(Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location), "DAPApplication.fr.txt");
            // "\\n" writes a backslash and "n" into the file. The lookup returns it as a real
            // newline.
            File.WriteAllText(file, "Action.Open=Ouvrir\nTooltip.Open=Ouvrir\\n(Ctrl+O)\n");
            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                // "fr-CA" still reads the "fr" file.
                CultureInfo.CurrentUICulture = new CultureInfo("fr-CA");
                Assert.Equal("Ouvrir", LanguageManager.GetApplicationString("Action.Open", "Open"));
                Assert.Equal("Ouvrir\n(Ctrl+O)", LanguageManager.GetApplicationString("Tooltip.Open", "Open (Ctrl+O)"));
                // A key missing from the file gives back the text the caller passed.
                Assert.Equal("Save", LanguageManager.GetApplicationString("Action.Save", "Save"));
                // Messages are read from their own file, which has no French.
                Assert.Equal("Open", LanguageManager.GetMessagesString("Action.Open", "Open"));

                // No German file exists, so the caller's text is returned.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Open", LanguageManager.GetApplicationString("Action.Open", "Open"));
            }
            finally
            {
                // Restore the culture and remove the file so later tests see neither.
                CultureInfo.CurrentUICulture = culture;
                File.Delete(file);
            }
        }
    }
}
