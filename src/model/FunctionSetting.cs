/*
 * Nested setting data for function keys and control inputs, grouped per unit under
 * FunctionSetting.unit with a saveDate string. Each key or input is a FunctionKeySetting holding a
 * name, a type string and audio, pattern, control output and stop parts; the scalar values are
 * strings.
 */
using DTDR_Next.utl;

namespace DTDR_Next.model
{
	public class FunctionAudioSetting
	{
        public string type { get; set; }
        public string vol { get; set; }
        public string priority { get; set; }
        public string repeatNum { get; set; }
        public IntervalSetting interval { get; set; }
        public string[] ch { get; set; }
        public FunctionAudiofileSetting file { get; set; }
        public FunctionAudioPlaylistSetting playlist { get; set; }
    }

    public class FunctionPatternSetting
    {
        public string id { get; set; }
        public string duration { get; set; }
    }

    public class FunctionStopScheduleSetting
    {
        public string duration { get; set; }
    }

    public class FunctionStopAudioSetting
    {
        public string[] ch { get; set; }
    }

    /// <summary>
    /// A stop can name audio channels, control outputs or a schedule duration, alongside its own
    /// type string.
    /// </summary>
    public class FunctionStopSetting
    {
        public string type { get; set; }
        public FunctionStopAudioSetting audio { get; set; }
        public FunctionCtrloutSetting ctrlout { get; set; }
        public FunctionStopScheduleSetting schedule { get; set; }
    }

    public class FunctionKeySetting
    {
        public string name { get; set; }
        public string type { get; set; }
        public FunctionAudioSetting audio { get; set; }
        public FunctionPatternSetting pattern { get; set; }
        public FunctionCtrloutSetting ctrlout { get; set; }
        public FunctionStopSetting stop { get; set; }
    }

    /// <summary>
    /// funcKey and ctrlin share FunctionKeySetting, so a control input is configured with the same
    /// fields as a function key.
    /// </summary>
    public class FunctionUnitSetting
    {
        public FunctionKeySetting[] funcKey { get; set; }
        public FunctionKeySetting[] ctrlin { get; set; }
    }

	public class FunctionSetting
	{
        public FunctionUnitSetting[] unit { get; set; }
        public string saveDate { get; set; }
    }
}
