using QUAROZO.Language;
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
    }
}
