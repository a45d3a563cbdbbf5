/*
 * Splits text into typed chunks around regex matches and parses bracketed name:value settings
 * strings into a dictionary. It also supplies regex patterns for URLs, e-mail addresses and phone
 * numbers that can be passed to the tokenizer.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QUAROZO.Domain.Models.Messaging;

namespace QUAROZO.Domain.Utilities
{
    public class RegularExpression
    {
        public static List<TextChunk> TokenizeTextChunks(string value, string pattern, TextChunk.ChunkType patternType)
        {
            // Wrapping the pattern in the named group MyMatch lets the code read the whole match,
            // even though ExplicitCapture makes the caller's unnamed groups non-capturing.
            pattern = "(?<MyMatch>" + pattern + ")";


            List<TextChunk> tokens = new List<TextChunk>();

            MatchCollection matches = Regex.Matches(value, pattern, RegexOptions.ExplicitCapture);
            int lastPos = 0;

            foreach (Match mycapture in matches)
            {
                string matchtext = mycapture.Groups["MyMatch"].Value;

                // Patterns that can match empty text produce empty matches, and these are skipped.
                if (string.IsNullOrEmpty(matchtext))
                {
                    continue;
                }

                // The position comes from searching for the matched text starting at the end of
                // the previous chunk, so chunks stay in order and never overlap.
                int currentPos = value.IndexOf(matchtext, lastPos);

                if (currentPos == -1)
                {
                    continue;
                }

                // Gaps are emitted as Text chunks only when the pattern type is not Text. For
                // example, "see a.com now" with a URL pattern of type U gives "see " as Text,
                // "a.com" as U and " now" as Text. With type Text, only the matched pieces are
                // returned.
                if ((patternType != TextChunk.ChunkType.Text) && (currentPos > lastPos))
                {
                    TextChunk messageChunk = new TextChunk();
                    messageChunk.Text = value.Substring(lastPos, currentPos - lastPos);
                    messageChunk.Type = TextChunk.ChunkType.Text;
                    tokens.Add(messageChunk);
                }

                TextChunk chunk = new TextChunk();
                chunk.Text = value.Substring(currentPos, matchtext.Length);
                chunk.Type = patternType;
                tokens.Add(chunk);
                lastPos = currentPos + matchtext.Length;
            }

            // Adds any remaining tail of at least one character; an empty input yields an empty
            // list.
            if ((patternType != TextChunk.ChunkType.Text) && (lastPos <= (value.Length - 1)))
            {
                TextChunk messageChunk = new TextChunk();
                messageChunk.Text = value.Substring(lastPos, value.Length - lastPos);
                messageChunk.Type = TextChunk.ChunkType.Text;
                tokens.Add(messageChunk);
            }
            return tokens;
        }

        public static Dictionary<string, string> TokenizeSettingsProperties(string value)
        {
            // Lazy quantifiers stop the name at the first colon and the value at the first closing
            // bracket, so "[a:1][b:x:y]" gives a=1 and b=x:y.
            string pattern = @"(?<Property>(\[((?<Name>.+?):(?<Value>.+?))\]))";

            MatchCollection matches = Regex.Matches(value, pattern, RegexOptions.ExplicitCapture);
            Dictionary<string, string> list = new Dictionary<string, string>();

            foreach (Match mycapture in matches)
            {
                string matchtext = mycapture.Groups["Property"].Value;

                // The Property group captures once per match, so this loop runs once per bracket
                // pair. A name that appears twice makes Dictionary.Add throw ArgumentException.
                for (int ii = 0; ii < mycapture.Groups["Property"].Captures.Count; ii++)
                {
                    string captureName = mycapture.Groups["Name"].Captures[ii].Value;
                    string capturedValue = mycapture.Groups["Value"].Captures[ii].Value;

                    list.Add(captureName, capturedValue);
                }
            }

            return list;
        }

        // ************************************** RegEx Patterns ***********************************************************
        #region RegEx Patterns

        public static string UriPattern
        {
            get
            {
                string pattern = "";
                // Scheme, user info, port, path, query and anchor are all optional. Only a host is
                // required: either dot-separated labels ending in a two- or three-letter suffix,
                // or four dotted groups of one to three digits.
                pattern = pattern + "((https?|ftp)\\:\\/\\/)?"; // SCHEME
                pattern = pattern + "([a-zA-Z0-9+!*(),;?&=\\$_.-]+(\\:[a-zA-Z0-9+!*(),;?&=\\$_.-]+)?@)?"; // User and Pass
                pattern = pattern + "(([a-zA-Z0-9-]+\\.)+([a-zA-Z]{2,3})|([0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}))"; // Host or IP
                pattern = pattern + "(\\:[0-9]{2,5})?"; // Port
                pattern = pattern + "(\\/[a-zA-Z0-9+\\$_-]+(\\.[a-zA-Z0-9_-]+)?(:[a-zA-Z0-9_-]+)?)*\\/?"; // Path
                pattern = pattern + "(\\?[a-zA-Z+&\\$_.-][a-zA-Z0-9;:@&%=+\\/\\$_.-]*)?"; // GET Query
                pattern = pattern + "(#[a-zA-Z_.-][a-zA-Z0-9+\\$_.-]*)?"; // Anchor

                return pattern;
            }
        }

        public static string EmailPattern
        {
            get
            {
                // The local part is word characters with at most one dot, and the domain must end
                // in a suffix of two or more letters.
                return @"(\w+)(\.|_)?(\w*)@([a-zA-Z0-9-]+\.)+([a-zA-Z]{2,})";
            }
        }

        public static string PhonenumberPattern
        {
            get
            {
                string pattern_countrycode = @"(([+][1-9]{1,3})|(00[1-9]{1,3})) *";
                string pattern_areacode = @"[0-9]{2,5}[ /-]?";
                string pattern_areacode_with_bracket = @"\([0-9]{3,4}\) *?";
                string pattern_number = @"[0-9]{3,}( *- *[0-9]+)?";

                // The country code ("+" or "00" followed by one to three digits from 1-9) and the
                // area code (two to five digits with an optional separator, or three or four in
                // parentheses) are optional. The number itself needs at least three digits plus an
                // optional dash part, as in "0049 30 1234567".
                return "(" + pattern_countrycode + ")?" + "((" + pattern_areacode + ")|(" + pattern_areacode_with_bracket + "))?" + pattern_number;
            }
        }

        #endregion
    }
}
