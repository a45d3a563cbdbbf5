/*
 * Checks Localization lookups and the IsNumeric string extension. Localization.Culture is static,
 * so each test sets it before reading texts.
 */
using QUAROZO.Language;
using QUAROZO.Utilities;
using Xunit;

namespace Backend.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void GetStringGivesTheGermanTextAndEmptyForAnUnknownKey()
        {
            // The unknown code "xyz" falls back to German, "de", and an unknown key gives an empty
            // string.
            Localization.Culture = Localization.GetCultureFrom3LetterAcronym("xyz");

            Assert.Equal("de", Localization.Culture.Name);
            Assert.Equal("Verpasster Anruf", Localization.GetString("Verlauf_Action_MissedCall"));
            Assert.Equal(string.Empty, Localization.GetString("No_Such_Key"));
        }

        [Fact]
        public void TextsHoldThePlaceholdersTheCodeFillsIn()
        {
            Localization.Culture = Localization.GetCultureFrom3LetterAcronym("deu");

            // The code replaces these placeholders, so a text without one would drop the value it
            // is meant to show.
            Assert.Contains("%progress", Localization.GetString("AppInfo_DownloadUpdate"));
            Assert.Contains("%version", Localization.GetString("AppInfo_UpdateAvailable"));
            Assert.Contains("%d", Localization.GetString("AppInfo_VolumeLow"));
            Assert.Contains("%d", Localization.GetString("AppInfo_CaptureVolumeLow"));
            Assert.Contains("%error", Localization.GetString("Login_Failed"));
            Assert.Contains("%number", Localization.GetString("Error_NoValidCallTarget"));
            Assert.Contains("%t", Localization.GetString("Message_QuickLogin_ReceivedNotYetLoggedIn"));
            Assert.Contains("%s", Localization.GetString("Message_QuickLogin_ReceivedNotYetLoggedIn"));
        }

        [Fact]
        public void IsNumericTakesTheStoredNegativeRedirectionIdsButNotALoneSign()
        {
            // A minus sign passes only when digits follow it.
            Assert.True("-1".IsNumeric());
            Assert.True("42".IsNumeric());
            Assert.False("-".IsNumeric());
            Assert.False("1-".IsNumeric());
        }
    }
}
