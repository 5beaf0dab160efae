using System.Text;

namespace DTDR_Next.utl
{
    /// <summary>
    /// 名前に使う文字の制限。ユニットは名前を Shift_JIS (JISコード) で扱うので、
    /// 長さはそのバイト数で数え、Shift_JIS で表せない文字は使えない。
    /// </summary>
    public static class CharacterCode
    {
        private static readonly Encoding ShiftJis;

        static CharacterCode()
        {
            // Shift_JISバイト数取るために必要
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            ShiftJis = Encoding.GetEncoding("shift_jis");
        }

        /// <summary>
        /// Shift_JIS で maxBytes バイトに収まるところまでで切る (全角文字を途中で割らない)。
        /// 名前のないもの (新しいステップの Name は null) は "" にする。
        /// </summary>
        public static string CheckMojiLength(string text, int maxBytes)
        {
            text ??= "";
            int bytes = 0;
            int i = 0;
            while (i < text.Length)
            {
                int len = char.IsSurrogatePair(text, i) ? 2 : 1;
                bytes += ShiftJis.GetByteCount(text.Substring(i, len));
                if (bytes > maxBytes)
                {
                    break;
                }
                i += len;
            }
            return text.Substring(0, i);
        }

        /// <summary>
        /// すべての文字が Shift_JIS で表せるなら true
        /// </summary>
        public static bool CheckMojiCode(string text)
        {
            return ShiftJis.GetString(ShiftJis.GetBytes(text)) == text;
        }

        /// <summary>
        /// Shift_JIS で表せない文字 (使えない文字) を取り除く
        /// </summary>
        public static string CheckMojiRemoveFobid(string text)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                int len = char.IsSurrogatePair(text, i) ? 2 : 1;
                string moji = text.Substring(i, len);
                if (CheckMojiCode(moji))
                {
                    sb.Append(moji);
                }
                i += len;
            }
            return sb.ToString();
        }

        /// <summary>
        /// プロジェクト名 (フォルダ名・ファイル名になる) に \ / : * ? " &lt; &gt; | がなければ true
        /// </summary>
        public static bool NameAllow(string name)
        {
            return name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
        }
    }
}
