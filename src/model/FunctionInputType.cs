/*
 * Enum values are cast from INPUT_SELECT, so they always equal those numbers.
 */
namespace DTDR_Next
{
    /// <summary>
    /// 制御入力の入力タイプ(FunctionData.InputType)。1～3 はチャイム、アナウンス、BGM、5 はパターン再生。
    /// </summary>
    internal enum FunctionInputType
    {
        BGM = (int)model.INPUT_SELECT.INPUT_BGM,
        Pattern = (int)model.INPUT_SELECT.INPUT_PATTERN
    }
}
