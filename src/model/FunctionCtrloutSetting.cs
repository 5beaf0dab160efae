namespace DTDR_Next.model
{
    /// <summary>
    /// 制御出力。本体と拡張ユニット 2 台の 3 枚分。
    /// </summary>
    public class FunctionCtrloutSetting
    {
        public FunctionUnit3No8[] unit { get; set; }
    }
}
