using System;
using System.Text;

namespace DTDR_Next.utl
{
    /// <summary>
    /// プロジェクト .xml に保存するユニットのパスワードを AES で暗号化・復号する (Base64 文字列)。
    /// 鍵と形式は OpenSsl と同じ。
    /// </summary>
    public class AesPass
    {
        public static string Encrypt(string pass)
        {
            return Convert.ToBase64String(OpenSsl.Seal(Encoding.UTF8.GetBytes(pass)));
        }

        public static string Decrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(OpenSsl.Open(Convert.FromBase64String(encrypted)));
        }
    }
}
