namespace DTDR_Next
{
    /// <summary>
    /// 日パターンのステップ種別(PatternStep.StepType)。チャイム、アナウンス、BGM、制御出力の順で
    /// 0～3。3 は PatternStep が「時刻で終了」として扱う。
    /// </summary>
    internal enum PatternStepType
    {
        MAT_CH01 = (int)model.STEP_TYPE.STEP_CHIME,  // チャイム
        MAT_CH02 = (int)model.STEP_TYPE.STEP_ANC,    // アナウンス
        MAT_CH03 = (int)model.STEP_TYPE.STEP_BGM,    // BGM
        CTRLOUT = (int)model.STEP_TYPE.STEP_CTRL     // 制御出力
    }
}
