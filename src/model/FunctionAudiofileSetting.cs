namespace DTDR_Next.model
{
    /// <summary>
    /// ファンクションキー・制御入力が鳴らす音源ファイル。日パターンのステップと同じ形(StepAudioFileSetting)。
    /// </summary>
    public class FunctionAudiofileSetting : StepAudioFileSetting
    {
    }
}
