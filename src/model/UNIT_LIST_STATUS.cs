namespace DTDR_Next.model
{
    /// <summary>
    /// DISENABLE is 0 and therefore the default; the rest follow declaration order.
    /// </summary>
    internal enum UNIT_LIST_STATUS
    {
        DISENABLE   ,   // list unregistered
        CONNECT     ,   // registed
        PLAY_BLACK  ,   // light black because play
        WAIT_SEND       // data wait for send
    }
}
