namespace DTDR_Next.model
{
    /// <summary>
    /// INPUT_NONE is 0, so the default means do nothing; declaration order fixes every other
    /// number.
    /// </summary>
    internal enum INPUT_SELECT
    {
        INPUT_NONE,         // do nothing
        INPUT_CHIME,        // chime startup
        INPUT_ANNOUNCE,     // announce startup
        INPUT_BGM,          // BGM startup
        INPUT_CTRL,         // Control startup
        INPUT_PATTERN,      // Pattern startup
        INPUT_STOP_AUDIO,   // AUto operation stop
        INPUT_STOP_CTRL,    // Control operation pause
        INPUT_STOP_PATTERN, // Pattern operation pause
        INPUT_STOP_SCHEDULE,// Schedule operation pause
        INPUT_TIME_CORRECT, // Time correct
        INPUT_MEM_CLEAR     // Delete Memory
    }
}
