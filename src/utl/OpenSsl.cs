using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DTDR_Next.utl
{
    /// <summary>
    /// SD書き出し用のファイル暗号化。形式は openssl enc -aes-256-cbc -pbkdf2 と同じ:
    /// "Salted__" + 8バイトのソルト + 暗号文 (鍵とIVはパスフレーズとソルトから PBKDF2-SHA256 10000回で作る)。
    /// </summary>
    public static class OpenSsl
    {
        // 暗号化の鍵 (パスフレーズ) はここだけに置く
        private const string PassPhrase = "ZS700DA-DTDR_Next";
        private const int Iterations = 10000;
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("Salted__");

        /// <summary>
        /// text を暗号化して path (拡張子なしのパスがそのままファイル名になる) に書く
        /// </summary>
        public static void Encrypt(string text, string path)
        {
            File.WriteAllBytes(path, Seal(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Encrypt で書いたファイルを読んで text に戻す。この形式でないファイルは例外になる。
        /// </summary>
        public static void Decrypt(out string text, string path)
        {
            text = Encoding.UTF8.GetString(Open(File.ReadAllBytes(path)));
        }

        internal static byte[] Seal(byte[] plain)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(8);
            using Aes aes = CreateAes(salt);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            byte[] data = new byte[16 + cipher.Length];
            Magic.CopyTo(data, 0);
            salt.CopyTo(data, 8);
            cipher.CopyTo(data, 16);
            return data;
        }

        internal static byte[] Open(byte[] data)
        {
            if (data.Length < 32 || !data.AsSpan(0, 8).SequenceEqual(Magic))
            {
                throw new InvalidDataException("暗号化ファイルの形式ではありません。");
            }
            using Aes aes = CreateAes(data.AsSpan(8, 8).ToArray());
            return aes.DecryptCbc(data.AsSpan(16), aes.IV);
        }

        private static Aes CreateAes(byte[] salt)
        {
            byte[] keyIv = Rfc2898DeriveBytes.Pbkdf2(PassPhrase, salt, Iterations, HashAlgorithmName.SHA256, 48);
            Aes aes = Aes.Create();
            aes.Key = keyIv.AsSpan(0, 32).ToArray();
            aes.IV = keyIv.AsSpan(32, 16).ToArray();
            return aes;
        }
    }
}
