namespace DTDR_Next.model.db
{
    /// <summary>
    /// file/request/audiolist: 音源一覧ファイルの要求。
    /// </summary>
    public class WsTypeFileRequest
    {
        public WsHeader header { get; set; }
        public TypeFileRequestData request { get; set; }
    }
}
