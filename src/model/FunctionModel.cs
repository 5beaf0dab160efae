namespace DTDR_Next
{
    /// <summary>
    /// FunctionData.Type の値。FunctionKey の種別コンボボックスの並び(チャイム、アナウンス、BGM、
    /// 制御出力、パターン、スケジュール停止、なし)と同じ番号。
    /// </summary>
    internal static class FunctionModel
    {
        public const int chimeMode = 0;
        public const int announceMode = 1;
        public const int ctrlOutput = 3;
        public const int patternPlay = 4;
        public const int stopMode = 5;
        public const int none = 6;
    }
}
