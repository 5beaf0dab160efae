/*
 * Nested setting data for one pattern: a name, a paracast string and an array of steps, wrapped
 * with a saveDate in PatternSetting. Each step carries an ordinal, a type and a name, start and
 * end conditions, an audio part and a control output part; start and end share StepTimeSetting,
 * whose hour, minute and second are strings.
 */
namespace DTDR_Next.model
{
	public class StepTimeSetting
	{
        public string hour { get; set; }
        public string minute { get; set; }
        public string second { get; set; }
    }

    public class StepStartSetting
    {
        public string type { get; set; }
        public StepTimeSetting time { get; set; }
    }

    /// <summary>
    /// Adds repeatNum, also a string, to the fields that the start part has.
    /// </summary>
    public class StepEndSetting
    {
        public string type { get; set; }
        public StepTimeSetting time { get; set; }
        public string repeatNum { get; set; }
    }

    public class StepAudioFileSetting
    {
        public string type { get; set; }
        public string src { get; set; }
        public string media { get; set; }
        public string id { get; set; }
    }

    public class StepAudioPlaylistSetting
    {
        public string type { get; set; }
        public string id { get; set; }
        public string shuffle { get; set; }
    }

    /// <summary>
    /// A file slot and a playlist slot sit beside the type string; volume and channels are strings
    /// too.
    /// </summary>
    public class StepAudioSetting
    {
        public string type { get; set; }
        public StepAudioFileSetting file { get; set; }
        public StepAudioPlaylistSetting playlist { get; set; }
        public IntervalSetting interval { get; set; }
        public string vol { get; set; }
        public string[] ch { get; set; }
    }

    public class StepCtrloutSetting
    {
        public FunctionUnit3No8[] unit { get; set; }
    }

	/// <summary>
	/// Step order is held both by array position and by the ordinal string; nothing in these
	/// classes keeps the two in step.
	/// </summary>
	public class PatternStepSetting
	{
        public string ordinal { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public StepStartSetting start { get; set; }
        public StepEndSetting end { get; set; }
        public StepAudioSetting audio { get; set; }
        public StepCtrloutSetting ctrlout { get; set; }
    }

    public class PatternDetailSetting
    {
        public string name { get; set; }
        public string paracast { get; set; }
        public PatternStepSetting[] step { get; set; }
    }

	public class PatternSetting
	{
        public PatternDetailSetting pattern { get; set; }
        public string saveDate { get; set; }
    }
}
