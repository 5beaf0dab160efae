namespace DTDR_Next.model.db
{
    /// <summary>
    /// account/login: ログイン。
    /// </summary>
    public class LoginReq
    {
        public WsHeader header { get; set; }
        public AccountData request { get; set; }
    }
}
