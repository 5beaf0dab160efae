namespace DTDR_Next.model
{
    /// <summary>
    /// ファンクションキー・制御入力が鳴らすプレイリスト。日パターンのステップと同じ形(StepAudioPlaylistSetting)。
    /// </summary>
    public class FunctionAudioPlaylistSetting : StepAudioPlaylistSetting
    {
    }
}
