/*
 * Gives named int constants for FunctionData.Type. Each is cast from FUNC_TYPE, so comparisons
 * against Type use the same numbers as that enum.
 */
namespace DTDR_Next
{
    /// <summary>
    /// FunctionData.Type の値。FunctionKey の種別コンボボックスの並び(チャイム、アナウンス、BGM、
    /// 制御出力、パターン、スケジュール停止、なし)と同じ番号。
    /// </summary>
    internal static class FunctionModel
    {
        public const int chimeMode = (int)model.FUNC_TYPE.FUNC_CHIME;
        public const int announceMode = (int)model.FUNC_TYPE.FUNC_ANNOUNCE;
        public const int ctrlOutput = (int)model.FUNC_TYPE.FUNC_CTRL;
        public const int patternPlay = (int)model.FUNC_TYPE.FUNC_PATTERN;
        public const int stopMode = (int)model.FUNC_TYPE.FUNC_STOP;
        public const int none = (int)model.FUNC_TYPE.FUNC_NONE;
    }
}
