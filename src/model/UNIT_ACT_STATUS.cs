namespace DTDR_Next.model
{
    /// <summary>
    /// Values are implicit from 0, so an unset status reads as DISCONNECT.
    /// </summary>
    internal enum UNIT_ACT_STATUS
    {
        DISCONNECT  ,   // disconnect
        WAIT        ,   // connect wait
        SNED        ,   // sending (wait to answer)
        ACTION      ,   // action
        BROADCAST   ,   // announce Broadcast
        UPDATE      ,   // software update
        PRIORITY    ,   // prioty
        MANUAL      ,   // Manual operation
        CHANGE          // CH change
    }
}
