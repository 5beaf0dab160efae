using DTDR_Next.utl;
using Xunit;

namespace DTDR_Next.Tests
{
    public class HelperTests
    {
        [Fact]
        public void OpenSsl_EncryptsToTheGivenPathAndDecryptsBack()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Callers pass the path without ".json"; the encrypted file takes that name as it is.
                string path = Path.Combine(dir, "holiday");
                string json = "{\"holiday\":[{\"name\":\"元日\"}]}";
                OpenSsl.Encrypt(json, path);

                Assert.True(File.Exists(path));
                Assert.DoesNotContain("holiday", File.ReadAllText(path));
                OpenSsl.Decrypt(out string text, path);
                Assert.Equal(json, text);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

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
        public void AesPass_HidesThePasswordAndReadsItBack()
        {
            string stored = AesPass.Encrypt("unitPass123");

            Assert.DoesNotContain("unitPass123", stored);
            Assert.Equal("unitPass123", AesPass.Decrypt(stored));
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
        public void CheckMojiRemoveFobid_DropsCharactersOutsideShiftJis()
        {
            Assert.Equal("チャイム01", CharacterCode.CheckMojiRemoveFobid("チャイム😀01"));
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
