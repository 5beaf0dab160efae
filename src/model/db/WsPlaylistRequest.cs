namespace DTDR_Next.model.db
{
    /// <summary>
    /// file/request/playlist: プレイリストファイルの要求。
    /// </summary>
    public class WsPlaylistRequest
    {
        public WsHeader header { get; set; }
        public PlaylistRequestData request { get; set; }
    }
}
