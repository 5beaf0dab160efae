namespace DTDR_Next.model.db
{
    /// <summary>
    /// operation/function/push: 機能ボタンの操作。
    /// </summary>
    public class WsFuncNoRequest
    {
        public WsHeader header { get; set; }
        public FuncRequestData request { get; set; }
    }
}
