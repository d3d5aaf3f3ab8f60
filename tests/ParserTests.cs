/*
 * Parses rule text with BaseParser from a string reader and checks how sections, names, kind
 * prefixes, '|'-separated postfixes and environment variables come out.
 */
using System.IO;
using Parser;
using Xunit;

namespace SystemOptimizer.Tests
{
    public class ParserTests
    {
        private static FileData Parse(string text)
        {
            return new BaseParser().ParseNewFile(new StringReader(text), null, text.Length);
        }

        [Fact]
        public void ParsesSectionsPrefixesPostfixesAndEnvironmentVariables()
        {
            // Set in this process so the parser can expand %SO_PARSER_TEST% in the middle part.
            System.Environment.SetEnvironmentVariable("SO_PARSER_TEST", "/tmp/so");
            FileData data = Parse("stray=outside\n[*Temp Files*]\n Default = True \nFileKey1=PATH|%SO_PARSER_TEST%\\x|*.tmp;*.log|RECURSE|REMOVESELF\nDetect=HKCU\\Software\\A\nRegKey2=REG|HKCU\\Software\\B|Value=1\n[Other]\nFileKey1=SOME|thing\n");

            // "stray" comes before any section and belongs to neither of the two.
            Assert.Equal(2, data.GetSections().Length);
            // The section is found by its name without the asterisks around it.
            EntrySet temp = data.GetSectionEntrySet("Temp Files");
            // Spaces around both the name and the value are trimmed.
            Assert.Equal("True", temp.FindPropertyByName("Default").GetMiddlePart());
            Assert.Null(temp.FindPropertyByName("stray"));

            Property fileKey = temp.FindPropertyByName("FileKey1");
            Assert.Equal(new[] { "PATH" }, fileKey.GetPrefixArray());
            // The variable is replaced by its value and the rest of the path is kept as written.
            Assert.Equal("/tmp/so\\x", fileKey.GetMiddlePart());
            // Postfixes split on '|' only, so the ';' list of masks stays one postfix.
            Assert.Equal(new[] { "*.tmp;*.log", "RECURSE", "REMOVESELF" }, fileKey.GetPostfixArray());

            Assert.Equal("HKCU\\Software\\A", temp.FindPropertyByName("Detect").GetMiddlePart());
            Assert.Empty(temp.FindPropertyByName("Detect").GetPrefixArray());
            // Only the first '=' splits name from value, so "Value=1" keeps its own.
            Assert.Equal(new[] { "Value=1" }, temp.FindPropertyByName("RegKey2").GetPostfixArray());

            // An unknown kind tag is no prefix: it becomes the middle part.
            Property other = data.GetSectionEntrySet("Other").FindPropertyByName("FileKey1");
            Assert.Empty(other.GetPrefixArray());
            Assert.Equal("SOME", other.GetMiddlePart());
        }

        [Fact]
        public void SkipsALineWithoutEqualsSignInsideASection()
        {
            FileData data = Parse("[Temp]\n; a comment\nFileKey1=PATH|c:\\x\n");

            EntrySet temp = data.GetSectionEntrySet("Temp");
            Assert.Equal("c:\\x", temp.FindPropertyByName("FileKey1").GetMiddlePart());
            Assert.Null(temp.FindPropertyByName("; a comment"));
        }
    }
}
