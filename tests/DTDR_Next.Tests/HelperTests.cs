using DTDR_Next.utl;
using Xunit;

namespace DTDR_Next.Tests
{
    public class HelperTests
    {
        [Fact]
        public void OpenSsl_RefusesAPlainFile()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                string path = Path.Combine(dir, "pattern001");
                File.WriteAllText(path, "{\"pattern\":\"not encrypted, just plain json text\"}");

                Assert.Throws<InvalidDataException>(() => OpenSsl.Decrypt(out _, path));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CheckMojiLength_CutsToShiftJisBytesWithoutSplittingACharacter()
        {
            // 機能ボタン is 10 bytes, so 4 more half-width digits fit into 14.
            Assert.Equal("機能ボタン1234", CharacterCode.CheckMojiLength("機能ボタン12345", 14));
            // A 2-byte character that would pass the limit is left out whole.
            Assert.Equal("abc", CharacterCode.CheckMojiLength("abc祝日", 4));
            // A step that was never named (PatternStep.Name null) is saved with an empty name.
            Assert.Equal("", CharacterCode.CheckMojiLength(null!, 14));
        }

        [Fact]
        public void CheckMojiCode_RefusesCharactersOutsideShiftJis()
        {
            Assert.False(CharacterCode.CheckMojiCode("チャイム😀"));
            Assert.True(CharacterCode.CheckMojiCode("機能ボタン1"));
        }

        [Fact]
        public void NameAllow_RefusesEachCharacterAFileNameCannotHold()
        {
            foreach (char c in "\\/:*?\"<>|")
            {
                Assert.False(CharacterCode.NameAllow("朝礼" + c + "A"), c.ToString());
            }
            Assert.True(CharacterCode.NameAllow("朝礼プロジェクト 1"));
        }
    }
}
