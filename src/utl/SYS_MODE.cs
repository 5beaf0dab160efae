namespace DTDR_Next.utl
{
    /// <summary>
    /// Define sytem run mode
    /// </summary>
    public enum SYS_MODE
    {
        /// <summary>
        /// Numbering starts at 1, so default(SYS_MODE) is 0 and matches no member.
        /// </summary>
        NORMAL = 1,         // normal version
        EXTENSION = 2       // extension version
    };
}
