namespace DTDR_Next.model.db
{
    /// <summary>
    /// password は UTF-8 の MD5 を小文字の 16 進にしたもの。
    /// </summary>
    public class AccountParam
    {
        public string user { get; set; }
        public string password { get; set; }
    }
}
