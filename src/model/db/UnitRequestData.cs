namespace DTDR_Next.model.db
{
    /// <summary>
    /// 拡張ユニット 2 台分。
    /// </summary>
    public class UnitRequestData
    {
        public UnitArray[] extUnit { get; set; }
    }
}
