namespace DTDR_Next.model
{
    /// <summary>
    /// 1 枚分の制御出力 8 端子。各値は "start"/"end"/"on"/"off"。
    /// </summary>
    public class FunctionUnit3No8
    {
        public string[] no { get; set; }
    }
}
