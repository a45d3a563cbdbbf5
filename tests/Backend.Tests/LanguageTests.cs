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
            Localization.Culture = Localization.GetCultureFrom3LetterAcronym("xyz");

            Assert.Equal("de", Localization.Culture.Name);
            Assert.Equal("Verpasster Anruf", Localization.GetString("Verlauf_Action_MissedCall"));
            Assert.Equal(string.Empty, Localization.GetString("No_Such_Key"));
        }

        [Fact]
        public void IsNumericTakesTheStoredNegativeRedirectionIdsButNotALoneSign()
        {
            Assert.True("-1".IsNumeric());
            Assert.True("42".IsNumeric());
            Assert.False("-".IsNumeric());
            Assert.False("1-".IsNumeric());
        }
    }
}
