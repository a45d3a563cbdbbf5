/*
 * Pairs a language's three-letter acronym with its display name; the constructor sets both.
 */
namespace WinClient.Model.Other
{
	public class LanguageInfo
	{
		public LanguageInfo(string threeLetterAcronym, string name)
		{
			ThreeLetterAcronym = threeLetterAcronym;
			Name = name;
		}

		public string ThreeLetterAcronym{ get; set; }
		public string Name { get; set; }
	}
}
