namespace DTDR_Next.model.db
{
    /// <summary>
    /// 拡張ユニット 1 台。status は "on"/"off"。
    /// </summary>
    public class UnitArray
    {
        public string ipAddress { get; set; }
        public string status { get; set; }
    }
}
