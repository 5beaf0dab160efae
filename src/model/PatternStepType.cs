namespace DTDR_Next
{
    /// <summary>
    /// 日パターンのステップ種別(PatternStep.StepType)。チャイム、アナウンス、BGM、制御出力の順で
    /// 0～3。3 は PatternStep が「時刻で終了」として扱う。
    /// </summary>
    internal enum PatternStepType
    {
        MAT_CH01 = 0,   // チャイム
        MAT_CH02 = 1,   // アナウンス
        MAT_CH03 = 2,   // BGM
        CTRLOUT = 3     // 制御出力
    }
}
