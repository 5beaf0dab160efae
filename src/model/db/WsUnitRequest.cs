namespace DTDR_Next.model.db
{
    /// <summary>
    /// configuration/unit: 拡張ユニットの設定。
    /// </summary>
    public class WsUnitRequest
    {
        public WsHeader header { get; set; }
        public UnitRequestData request { get; set; }
    }
}
