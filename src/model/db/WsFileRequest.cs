namespace DTDR_Next.model.db
{
    /// <summary>
    /// file/request/audiofile, file/upload/notification: 音源ファイルの指定。
    /// </summary>
    public class WsFileRequest
    {
        public WsHeader header { get; set; }
        public DetailFileRequestData request { get; set; }
    }
}
