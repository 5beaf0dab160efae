/*
 * The trial-listening request; its header is created with the object so a caller can fill it at
 * once.
 */
namespace DTDR_Next.model.db
{
    /// <summary>
    /// file/trial/request: 試聴ファイルの要求。ヘッダは作成時に用意する
    /// (EtherClient.PostPreparePlay はすぐにヘッダへ値を入れる)。
    /// </summary>
    public class WsTryalRequest
    {
        public WsHeader header { get; set; } = new WsHeader();
        public TryalRequestData request { get; set; }
    }
}
