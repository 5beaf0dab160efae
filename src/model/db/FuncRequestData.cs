namespace DTDR_Next.model.db
{
    /// <summary>
    /// no は機能ボタン番号 "1"～"8"。
    /// </summary>
    public class FuncRequestData
    {
        public string id { get; set; }
        public string no { get; set; }
    }
}
