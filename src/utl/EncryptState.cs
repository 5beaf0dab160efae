namespace DTDR_Next.utl
{
    /// <summary>
    /// プロジェクトファイルを暗号化して読み書きするかどうか。
    /// SD書き出し・取り込みの間だけ true にし、終わったら Init で平文に戻す。
    /// </summary>
    public static class EncryptState
    {
        public static bool IsEncrypted { get; set; }

        public static void Init()
        {
            IsEncrypted = false;
        }
    }
}
