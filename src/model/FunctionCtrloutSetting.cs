namespace DTDR_Next.model
{
    /// <summary>
    /// 制御出力。本体と拡張ユニット 2 台の 3 枚分で、日パターンのステップと同じ形(StepCtrloutSetting)。
    /// </summary>
    public class FunctionCtrloutSetting : StepCtrloutSetting
    {
    }
}
