namespace DTDR_Next.model.db
{
    /// <summary>
    /// ログインのアカウント。
    /// </summary>
    public class AccountData
    {
        public AccountParam account { get; set; }
    }
}
