/*
 * Keeps a client session with one networked unit over two secure WebSockets: a request channel
 * whose replies a background reader queues into RcvAckBuffer, and a push channel whose messages
 * are split into lines and routed by their header uri to the Push handlers. Connect pings the
 * host, opens the request socket, logs in with a hashed password, and then opens the push socket
 * with the session id the login reply returned. Every later request stamps a JSON header with the
 * method, the uri, the sequence counter and that session id, and waits for its reply through
 * SendGetAPI or SendPostAPI while holding one async lock. A file transfer takes two steps: a Post
 * request makes the unit announce file/download/ready on the push channel, and PushFileCategory
 * then fetches the file over HTTPS with a shared HttpClient and handles it according to
 * reqFileType. Results land in public properties and flags, and view models hear of changes
 * through direct calls on UnitContViewModel and AudioFileViewModel.
 */
using DTDR_Next.model;
using DTDR_Next.model.db;
using DTDR_Next.view.page;
using DTDR_Next.vm;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;

namespace DTDR_Next.utl
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bindings refresh when a status flag changes; only the
    /// flag setters (UnitScheActFlg, UnitOperateFlg, ActStatus and Func1Status to Func8Status)
    /// raise the event, while the other properties change silently.
    /// </summary>
    class EtherClient : INotifyPropertyChanged
    {
        #region 共通定数
        const string VBCrLf = "\x0D\x0A";                       // CRLF
        const string VBCr = "\x0D";                             // CR
        const string VBLf = "\x0A";                             // LF
        /// <summary>
        /// Size of the byte buffer for each single ReceiveAsync call on either socket. A message
        /// longer than this arrives in several reads that the readers append to one string until
        /// EndOfMessage, so this limits one read, not the length of a message.
        /// </summary>
        const int BUFFERSIZE = 2048;  //頻繁にClear()することを忘れていたので、修正 約700byteをデファクト 加えてずぶ濡れ攻撃を避ける1Kのマージン
        const int BUFFERSIZE_PUSH = 2048; //残留分の処理を追加したためBufferサイズは変更 PUSH状態取得のコマンドは最大700を想定

        /// <summary>
        /// Poll interval in milliseconds used while waiting for a reply and as the pause after
        /// sending a close frame. With Timeout at 20000 a reply wait allows 20000 / 100 = 200
        /// polls.
        /// </summary>
        const int SLEEP_TIME = 100; //通信用繰り返しWAIT

        /// <summary>
        /// Wire strings for state values. VALUE_ON is what PushAnalyzeFuncbtn compares a button
        /// status against, and VALUE_OFF is the default GetExtUnitAddr writes into both
        /// extension-unit statuses before it asks.
        /// </summary>
        private const string VALUE_OFF = "off";
        private const string VALUE_ON = "on";
        private const string VALUE_UNKNOWN = "unknown";
        private const string VALUE_ZERO = "zero";
        private const string VALUE_LOW = "low";
        private const string VALUE_MID = "mid";
        private const string VALUE_HIGH = "high";
        private const string VALUE_AC = "ac";
        #endregion

        #region 共有メンバ(Push通知対応)

        /// <summary>
        /// Request and reply socket. Connect creates it when null and opens it to the /request
        /// path; DisConnect or a failed connect clears it, and its reader is the only producer for
        /// RcvAckBuffer.
        /// </summary>
        private ClientWebSocket _RW_Client = null;  // 通信用
        /// <summary>
        /// Push-only socket. It is opened only after a successful login, because its URL carries
        /// the session id as the query string, and StartReceivePushAsync is its only reader.
        /// </summary>
        private ClientWebSocket _PUSH_Client = null;  // 通信用

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged when at least one handler is attached; with no subscriber the
        /// null check makes the call do nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region  通信関連
        /// <summary>
        /// Session id copied from the login reply in Connect. Every request after login puts it in
        /// the header, and the push socket URL carries it as its query.
        /// </summary>
        private string _SessionId;
        /// <summary>
        /// Request counter written into each header. PostLogin forces it to 0, and every other
        /// request calls IncSequence first, so the first request after login carries 1.
        /// </summary>
        private int _SequenceNo;
        /// <summary>
        /// Holds a SYS_MODE value cast to int, written only by GetSystemConfig.
        /// </summary>
        public int SystemMode;

        /// <summary>
        /// Host address given to Connect. It builds the wss and https URLs for this unit and is
        /// passed to UnitContViewModel so the view can tell which unit a status change belongs to.
        /// </summary>
        public string _stringUri;

        /// <summary>
        /// Last POST reply that SendPostAPI matched. Connect reads the session id from it right
        /// after PostLogin returns, so no other POST may run between the login and that read.
        /// </summary>
        private PostResponse _postRes;
        /// <summary>
        /// Last GET reply that SendGetAPI matched; the callers parse the raw row again instead of
        /// reading this field.
        /// </summary>
        private GetResponse _getRes;
        /// <summary>
        /// Set when PostReqAudiofile is called with download false. PushFileCategory then marks the
        /// file as ready for preview and returns before downloading or sending the completion
        /// request.
        /// </summary>
        private bool PlayFileFlg;

        private bool _UnitScheActFlg;
        /// <summary>
        /// Changing this flag notifies bindings; nothing in this class sets it except InitInfo,
        /// which clears it.
        /// </summary>
        public bool UnitScheActFlg
        {
            set
            {
                _UnitScheActFlg = value;
                NotifyPropertyChanged("");
            }
            get
            {
                return _UnitScheActFlg;
            }
        }
        private bool _UnitOperateFlg;
        public bool UnitOperateFlg
        {
            set
            {
                _UnitOperateFlg = value;
                NotifyPropertyChanged("");
            }
            get
            {
                return _UnitOperateFlg;
            }
        }


        private bool _Func1Status;
        /// <summary>
        /// The setter stores the value, notifies bindings and then calls the view's style callback,
        /// so the callback already sees the new value. The null-conditional call skips the callback
        /// when no view has registered one. Func2Status to Func8Status follow the same pattern for
        /// their own buttons.
        /// </summary>
        public bool Func1Status
        {
            set
            {
                _Func1Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc1Style?.Invoke();
            }
            get
            {
                return _Func1Status;
            }
        }
        private bool _Func2Status;
        public bool Func2Status
        {
            set
            {
                _Func2Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc2Style?.Invoke();

            }
            get
            {
                return _Func2Status;
            }
        }
        private bool _Func3Status;
        public bool Func3Status
        {
            set
            {
                _Func3Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc3Style?.Invoke();

            }
            get
            {
                return _Func3Status;
            }
        }
        private bool _Func4Status;
        public bool Func4Status
        {
            set
            {
                _Func4Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc4Style?.Invoke();

            }
            get
            {
                return _Func4Status;
            }
        }
        private bool _Func5Status;
        public bool Func5Status
        {
            set
            {
                _Func5Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc5Style?.Invoke();

            }
            get
            {
                return _Func5Status;
            }
        }
        private bool _Func6Status;
        public bool Func6Status
        {
            set
            {
                _Func6Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc6Style?.Invoke();

            }
            get
            {
                return _Func6Status;
            }
        }
        private bool _Func7Status;
        public bool Func7Status
        {
            set
            {
                _Func7Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc7Style?.Invoke();

            }
            get
            {
                return _Func7Status;
            }
        }
        private bool _Func8Status;
        public bool Func8Status
        {
            set
            {
                _Func8Status = value;
                NotifyPropertyChanged("");
                UnitContViewModel.Instance.ViewSideFunc8Style?.Invoke();

            }
            get
            {
                return _Func8Status;
            }
        }
        private bool _ActStatus;
        /// <summary>
        /// Notifies bindings like the other flags but, unlike the function-button flags, calls no
        /// view callback.
        /// </summary>
        public bool ActStatus
        {
            set
            {
                _ActStatus = value;
                NotifyPropertyChanged("");
            }
            get
            {
                return _ActStatus;
            }
        }

        /// <summary>
        /// Unit description replaced by GetUnitStatus or by a status/unit push. Its ip_address is
        /// what the logout, update and upload code use to address or identify the unit.
        /// </summary>
        public ApiUnitData UnitData
        {
            set; get;
        }
        /// <summary>
        /// Operating state replaced by GetOperStatus or by a status/operation push;
        /// PushAnalyzeUnitStatus2 compares the old status with the new one before replacing it.
        /// </summary>
        public ApiUnitActStatus UnitStatus
        {
            set; get;
        }
        /// <summary>
        /// Cleared by PostReqAudiofile before a request and set again after a download in
        /// PushFileCategory or when the request itself fails, so code waiting on it doesn't wait
        /// for a push that won't come.
        /// </summary>
        public bool FileDownloadCompFlg { private set; get; }

        /// <summary>
        /// Base names, without extension, for the saved config and log archives; PushFileCategory
        /// adds ".zip" and places them in reqFilePath.
        /// </summary>
        private string _SetupSaveName;
        private string _LogSaveName;
        /// <summary>
        /// Temp path of the last audio file that PushFileCategory downloaded.
        /// </summary>
        public string DownloadFilePath
        {
            private set; get;
        }

        /// <summary>
        /// Set true by Connect after login and false by DisConnect when it closes a socket.
        /// </summary>
        public bool ConnectStatus { set; get; }
        /// <summary>
        /// Function-button states as returned by GetFuncBtnStatus, kept exactly as the reply gives
        /// them.
        /// </summary>
        public string[] funcStatus { set; get; }
        /// <summary>
        /// 手動再生ステータス(play, stop, start, renewal)
        /// </summary>
        public string ManualPlayStatus { set; get; }


        /// <summary>
        /// Progress text from the last update/status push, passed through unchanged.
        /// </summary>
        private string _UpdateProgress;
        public string SetupSaveName
        {
            set
            {
                _SetupSaveName = value;
            }
        }
        public string LogSaveName
        {
            set
            {
                _LogSaveName = value;
            }
        }
        public string UpdateProgress
        {
            set
            {
                _UpdateProgress = value;
            }
            get
            {
                return _UpdateProgress;
            }
        }

        /// <summary>
        /// Reason text from an operation/remote/start reply. SendPostAPI writes it only when the
        /// reply has one, so otherwise the previous value stays.
        /// </summary>
        private string _Reason;

        public string Reason
        {
            set
            {
                _Reason = value;
            }
            get
            {
                return _Reason;
            }
        }
        #endregion

        #region 接続制御用

        /// <summary>
        /// Reply wait in milliseconds used by SendGetAPI and SendReadAPI and by SendPostAPI for
        /// most commands. Connect sets it to 20000 on every call.
        /// </summary>
        public int Timeout
        {
            get; set;
        }

        #endregion

        #region コマンド
        /// <summary>
        /// Pairs a reply code with the raw reply row. It is a struct, so the send methods change
        /// their own local copy and hand the finished value back.
        /// </summary>
        private struct READAPIRESPONSE
        {
            public APIRESPONSECODE ResCode;
            public string Value;
            public READAPIRESPONSE(string param, APIRESPONSECODE code)
            {
                Value = param;
                ResCode = code;
            }
            public READAPIRESPONSE(APIRESPONSECODE code)
            {
                Value = "";
                ResCode = code;
            }
        }

        /// <summary>
        /// Reply codes. The HTTP-like values come from the reply's status.code or action, while
        /// ERROR (exception), NONE (nothing matched yet) and TIMEOUT (polls used up) are set only
        /// by the send methods here.
        /// </summary>
        private enum APIRESPONSECODE : int
        {
            ERROR = -1,
            NONE = 0,
            OK = 200,
            BadRequest = 400,
            Unauthorized = 401,
            Forbidden = 403,
            NotFound = 404,
            InternalServerError = 500,
            ServiceUnavailable = 503,
            TIMEOUT = 999,
        }

        /// <summary>
        /// Kind of file last requested. PostReq methods store it in reqFileType, and
        /// PushFileCategory uses it to decide what to do with the file once the unit says it is
        /// ready.
        /// </summary>
        private enum FILE_TYPE : int
        {
            SYS_LOG = 0,
            ERR_LOG = 1,
            USR_LOG = 2,
            LIST_LOG = 3,
            CONFIG = 4,
            LIST = 5,
            PLAYLIST = 6,
            AUDIO_FILE = 7,
            AUDIO_LIST = 8,
            FOSS = 9,
            LOG_ZIP = 10,
        }

        /// <summary>
        /// Serialises the exchanges on the request socket. The GET methods and PostMessage hold it
        /// while they send and wait, because all replies share RcvAckBuffer and each send clears
        /// it.
        /// </summary>
        private AsyncLock asyncLock = new AsyncLock();
        #endregion

        #region 非同期通信
        /// <summary>
        /// Subprotocol both sockets offer in the WebSocket handshake.
        /// </summary>
        private const string SubProtocol = "pm5000-extend-protocol";

        /// <summary>
        /// Complete reply messages from StartReceiveAckAsync. The send methods clear it before
        /// sending and dequeue at most one message per poll.
        /// </summary>
        private Queue<string> RcvAckBuffer
        {
            get; set;
        } = new Queue<string>();
        private Queue<string> RcvPushBuffer
        {
            get; set;
        } = new Queue<string>();


        #endregion


        /// <summary>
        /// Runs InitInfo so the status flags start false and the shared HttpClient exists before
        /// any transfer.
        /// </summary>
        public EtherClient()
        {
            ColorConverter.ConvertFromString("#D9D9D9");
            ColorConverter.ConvertFromString("#FF9933");

            InitInfo();
        }


        /// <summary>
        /// Returns 1 while the request socket is open or still connecting and 0 in every other
        /// case, including a null socket or an exception while reading its state.
        /// </summary>
        public int GetStatus()
        {
            try
            {
                if (_RW_Client != null)
                {
                    if ((_RW_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                    (_RW_Client.State == System.Net.WebSockets.WebSocketState.Connecting))
                    {
                        return 1; //Open状態
                    }
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
            }
            return 0;//Close状態
        }

        /// <summary>
        /// Advances the counter and wraps at the 16-bit maximum: 65534 becomes 65535, and 65535
        /// becomes 0.
        /// </summary>
        public void IncSequence()
        {
            if (this._SequenceNo == UInt16.MaxValue)
            {
                _SequenceNo = 0;
            } else
            {
                _SequenceNo++;
            }
        }

        /// <summary>
        /// Resets all status flags to false, prepares the shared HttpClient and restarts the
        /// sequence counter. The flag setters notify bindings and call view callbacks, so this also
        /// refreshes the view.
        /// </summary>
        public void InitInfo()
        {
            this.ActStatus = false;
            this.Func1Status = false;
            this.Func2Status = false;
            this.Func3Status = false;
            this.Func4Status = false;
            this.Func5Status = false;
            this.Func6Status = false;
            this.Func7Status = false;
            this.Func8Status = false;
            this.UnitOperateFlg = false;
            this.UnitScheActFlg = false;

            // The handler only takes effect when webClient is still null below; on later calls it
            // is built but not used.
            var httpClientHandler = new HttpClientHandler(); ;
            httpClientHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, SslPolicyErrors) =>
            {
                return true; // すべて許可
            };

            // SecurityProtocol is process-wide, and OR-ing adds TLS 1.1 and then TLS 1.2 to
            // whatever protocols are already enabled without removing any.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls11;

            System.Net.ServicePointManager.SecurityProtocol = System.Net.ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;

            // webClient is static, so every EtherClient shares the one HttpClient created by the
            // first InitInfo call.
            if (webClient == null)
            {

                webClient = new HttpClient(httpClientHandler);

            }

            // Starts the counter at 0; PostLogin sets it to 0 again at each login.
            _SequenceNo = 0;


        }


        /// <summary>
        /// Reader for the request socket, started without being awaited by Connect once the socket
        /// is open. It runs until the socket leaves Open, CloseSent and CloseReceived, until a read
        /// returns zero bytes, or until an exception, which is only logged.
        /// </summary>
        private async void StartReceiveAckAsync()
        {
            if (_RW_Client == null)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "ClientがNull");
                return;
            }

            // Collects the text of one message across several reads; it is emptied after each
            // complete message.
            string rcvStr = string.Empty;
            WebSocketReceiveResult res;
            try
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "非同期受信の開始)");
                //MSGエンドまで連続して受信する
                while (_RW_Client.State == System.Net.WebSockets.WebSocketState.Open ||
                    _RW_Client.State == System.Net.WebSockets.WebSocketState.CloseSent ||
                    _RW_Client.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                {
                    //エンドまで連続して受信する
                    var rcvData = new ArraySegment<byte>(new byte[BUFFERSIZE]);
                    // No cancellation token is given, so only a socket state change, a zero-byte
                    // read or an exception ends the wait.
                    res = await _RW_Client.ReceiveAsync(rcvData, CancellationToken.None);
                    // A close frame reports a count of 0, so this is how the reader notices the
                    // other side closing.
                    if (res.Count <= 0)
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "切断を検出 (res.Count=0)");
                        return;
                    }
                    // Only the bytes actually received are decoded and appended, so stale bytes
                    // from a larger buffer never enter the text.
                    rcvStr += Encoding.UTF8.GetString(rcvData.Take(res.Count).ToArray(), 0, res.Count);

                    // A 3000-byte message comes in as 2048 bytes without EndOfMessage and then 952
                    // bytes with it, and only then is the joined text queued.
                    if (res.EndOfMessage)
                    {
                        //エンドまで達したのでここで判定
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "[RCV MSG:" + rcvStr + "]");
                        // The whole message goes into the queue as one entry; the send methods
                        // split it into lines and search them.
                        RcvAckBuffer.Enqueue(rcvStr);
                        rcvStr = string.Empty;
                    }
                }
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "切断を検出 (State=" + _RW_Client.State.ToString() + ")");
                return;
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        //非同期判定の開始　本当はPush受信の関数と統合したかったけれどできなかったので、モデルだけ切り替え
        private async Task StartReceivePushAsync()
        {
            // Reader for the push socket, started without being awaited after login. It joins
            // reads into whole messages, handles each line of a message as one JSON notification
            // and dispatches on the header uri; any exception ends the loop after it is logged.
            string rcvStr = string.Empty;
            // Returns at once if the push socket was never created, for example when connecting
            // failed.
            if (_PUSH_Client == null)
            {
                return;
            }

            try
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "非同期受信の開始_PUSH");

                //MSGエンドまで連続して受信する
                while (true)
                {
                    // The field is checked again each turn because DisConnect, which a logout push
                    // runs inside this loop, sets it to null.
                    if (_PUSH_Client == null)
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "切断を済み");
                        return;
                    }
                    // Stops as soon as the socket is no longer Open, CloseSent or CloseReceived,
                    // for example after DisConnect closed it.
                    if ((_PUSH_Client.State != System.Net.WebSockets.WebSocketState.Open) &&
                    (_PUSH_Client.State != System.Net.WebSockets.WebSocketState.CloseSent) &&
                    (_PUSH_Client.State != System.Net.WebSockets.WebSocketState.CloseReceived))
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "切断を検出 (State=" + _PUSH_Client.State.ToString() + ")");
                        return;
                    }

                    var rcvData = new ArraySegment<byte>(new byte[BUFFERSIZE]);

                    //エンドまで連続して受信する
                    var res = await _PUSH_Client.ReceiveAsync(rcvData, CancellationToken.None);
                    if (res.Count <= 0)
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "切断を検出 (res.Count=0)");
                        return;
                    }
                    // As in the request reader, only the received bytes are decoded and appended
                    // until the message ends.
                    rcvStr += Encoding.UTF8.GetString(rcvData.Take(res.Count).ToArray(), 0, res.Count);

                    if (res.EndOfMessage)
                    {
                        //エンドまで達したのでここで判定
                        using (var rs = new StringReader(rcvStr))
                        {
                            // One message may hold several notifications, one per line, and each
                            // is handled in turn. An empty line ends the handling of the rest of
                            // that message.
                            while (rs.Peek() > -1)
                            {
                                var row = rs.ReadLine();
                                if ((row == null) || string.IsNullOrEmpty(row))
                                {
                                    break;
                                }


                                // The header is taken from the row and parsed again on its own. A
                                // row without a header object makes this throw, and the outer
                                // catch then ends the whole reader.
                                var head = JsonNode.Parse((JsonNode.Parse(row)["header"]).ToJsonString());

                                string uriItem = (string)JsonNode.Parse(head["uri"].ToJsonString());

                                // A uri with no case here is only logged, and nothing else
                                // happens.
                                switch (uriItem)
                                {
                                    case "status/unit":
                                        PushAnalyzeUnitStatus(row);
                                        break;
                                    case "status/function":
                                        PushAnalyzeFuncbtn(row);
                                        break;
                                    case "status/operation":
                                        PushAnalyzeUnitStatus2(row);
                                        break;
                                    case "error/system":
                                        PushAnalyzeSysErr(row);
                                        break;
                                    case "account/logout":
                                        // The logout handler is awaited; it runs DisConnect, which
                                        // nulls _PUSH_Client, so the next pass of the loop
                                        // returns.
                                        await PushLogout(row);
                                        break;
                                    case "update/start":
                                        PushUpdateStart(row);
                                        break;
                                    case "update/status":
                                        PushUpdateProgress(row);
                                        break;
                                    case "file/download/ready":
                                        // PushFileCategory returns a task that isn't awaited here,
                                        // so the reader goes on reading while the download and any
                                        // follow-up requests run.
                                        PushFileCategory(row);
                                        break;
                                    case "file/upload/error":
                                        PushUploadError(row);
                                        break;
                                    case "status/play":
                                        PushManualPlayStatus(row);
                                        break;

                                }

                                // The same uri is logged three times at two levels; the debug line
                                // also names the unit address.
                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "PUSH:"+ uriItem);
                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "PUSH RCV:" + _stringUri + ":" + uriItem);
                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "PUSH:" + uriItem);

                            }
                        }
                        // Emptied only after a complete message, so the next message starts from
                        // empty text.
                        rcvStr = string.Empty;

                    }


                }

            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }


        /// <summary>
        /// 機器切断処理
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DisConnect()
        {
            // Logs out, closes the request socket, then closes the push socket, pausing SLEEP_TIME
            // after each close frame. The finally block clears both fields on every path,
            // including the early false return and after an exception.
            try
            {
                if (_RW_Client != null)
                {
                    if ((_RW_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                    (_RW_Client.State == System.Net.WebSockets.WebSocketState.Connecting))
                    {
                        // The logout has to go out before the close frame, while the request
                        // socket can still carry it and its reply.
                        await this.PostLogout();

                        // CloseOutputAsync sends a close frame without waiting for the other
                        // side's reply, and the short pause gives the readers time to see the
                        // state change before Dispose.
                        await this._RW_Client.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "DISCONNECT(_RW_Client)", CancellationToken.None);
                        await Task.Delay(SLEEP_TIME);
                        _RW_Client?.Dispose();

                        ConnectStatus = false;

                    }
                    else
                    {
                        // Reached when the request socket exists but is neither open nor
                        // connecting; the push socket is not closed on this path, though finally
                        // still clears both fields.
                        return false;
                    }
                }

                if (_PUSH_Client != null)
                {
                    if ((_PUSH_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                    (_PUSH_Client.State == System.Net.WebSockets.WebSocketState.Connecting))
                    {
                        await this._PUSH_Client.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "DISCONNECT(_PUSH_Client)", CancellationToken.None);
                        await Task.Delay(SLEEP_TIME);
                        this._PUSH_Client?.Dispose();

                        ConnectStatus = false;

                    }

                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
            finally
            {
                // Dropping the references lets the next Connect create new sockets.
                this._RW_Client = null;
                this._PUSH_Client = null;
            }

            // Returns true whenever no early false return happened, even if an exception was
            // logged above.
            return true;
        }
        /// <summary>
        /// Set by SendPostAPI when a login reply's description is "Unauthorized"; Connect clears it
        /// at the start of each attempt.
        /// </summary>
        private bool _UnauthorizedFlg;
        /// <summary>
        /// 認証失敗フラグ
        /// 認証失敗時は真
        /// それ以外は偽
        /// </summary>
        public bool UnauthorizedFlg
        {
            get { return _UnauthorizedFlg; }

        }

        /// <summary>
        /// Set by SendPostAPI when a login reply's description is "Account Limit Reached"; Connect
        /// clears it at the start of each attempt.
        /// </summary>
        private bool _UserMaxFlg;
        public bool UserMaxFlg
        {
            get { return _UserMaxFlg; }
        }

        /// <summary>
        /// Returns true on a new successful login or when the request socket was already past None
        /// and Closed, and false on a failed ping, connect or login. The timeout argument only
        /// bounds the ping; replies use the fixed Timeout. type 0 logs in as operator, 1 as admin,
        /// anything else as developer.
        /// </summary>
        public async Task<bool> Connect(string ip, int port1, int port2, int timeout, string pass, int type)
        {
            _UnauthorizedFlg = false;
            _UserMaxFlg = false;

            bool reslt = false;
            _stringUri = ip;

            // Every call sets this, so a value set earlier from outside is replaced here.
            this.Timeout = 20000; //一旦，タイムアウトを20secで固定する。

            try
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "Ping Start");

                // An unreachable host returns false before any socket is created.
                using (Ping p = new Ping())
                {

                    var reply = await p.SendPingAsync(_stringUri, timeout);
                    if (reply.Status != IPStatus.Success)
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "Ping ERR " + _stringUri);
                        return false;
                    }


                }

                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "ping 確認成功 " + _stringUri);

                //_RW_Clientの設定
                if (_RW_Client == null)
                {
                    // A socket is only created when the field is null, so a socket kept from an
                    // earlier attempt is reused.
                    _RW_Client = new System.Net.WebSockets.ClientWebSocket();
                    _RW_Client.Options.Proxy = null;
                    // The request socket sends keep-alive pings every minute; on the push socket
                    // TimeSpan.Zero turns keep-alive pings off.
                    _RW_Client.Options.KeepAliveInterval = TimeSpan.FromMinutes(1);

                    _RW_Client.Options.RemoteCertificateValidationCallback += (o, c, ch, er) => true;

                    // Both sockets must offer the subprotocol before ConnectAsync, since options
                    // can't change afterwards.
                    _RW_Client.Options.AddSubProtocol(SubProtocol);
                }

                //_PUSH_Clientの設定
                if (_PUSH_Client == null)
                {
                    _PUSH_Client = new System.Net.WebSockets.ClientWebSocket();
                    _PUSH_Client.Options.Proxy = null;
                    _PUSH_Client.Options.KeepAliveInterval = TimeSpan.Zero;

                    _PUSH_Client.Options.RemoteCertificateValidationCallback += (o, c, ch, er) => true;

                    _PUSH_Client.Options.AddSubProtocol(SubProtocol);
                }

                // Only a new or closed socket is connected. A socket that is already open skips
                // login entirely, and the method returns true.
                if (_RW_Client.State == System.Net.WebSockets.WebSocketState.None
                    || _RW_Client.State == System.Net.WebSockets.WebSocketState.Closed)
                {
                    string ws = ip + "/request";
                    var uriWS = new Uri("wss://" + ws);

                    var taskWS = _RW_Client.ConnectAsync(uriWS, CancellationToken.None);

                    // Waits for the connect task or five seconds, whichever ends first. The
                    // connect task isn't cancelled, so the socket state below decides success.
                    var completedWS = await Task.WhenAny(taskWS, Task.Delay(5000));

                    // Anything other than Open counts as a failed connect: the socket gets a close
                    // frame, is disposed and cleared, and false is returned.
                    if (_RW_Client.State != System.Net.WebSockets.WebSocketState.Open)
                    {
                        //タイムアウトと考えて_RW_Clientを廃棄する
                        //dotnetのWebSocketには切断機能がついてない・・・
                        await this._RW_Client.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "接続時異常終了(_RW_Client)", CancellationToken.None);
                        await Task.Delay(SLEEP_TIME);
                        _RW_Client.Dispose();
                        _RW_Client = null;
                        return reslt;
                    } else
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "サーバー接続1(_RW_Client)");
                        // The reader must run before login, or the login reply would have nowhere
                        // to go and PostLogin would time out.
                        StartReceiveAckAsync();

                    }

                    //MD5文字列化するらしい
                    var bytes = System.Text.Encoding.UTF8.GetBytes(pass);
                    // The password is sent as its MD5 digest in hex. Each of the 16 digest bytes
                    // becomes two lowercase hex digits, for 32 characters in all.
                    var hash = MD5.Create().ComputeHash(bytes);
                    var sb = new System.Text.StringBuilder();

                    foreach (var deci_str in hash)
                    {
                        //文字列は小文字を使用するので"x2"
                        sb.Append(deci_str.ToString("x2"));
                    }

                    string pswd = sb.ToString(); //MD5変換後

                    //アカウントレベルの設定
                    string user = "";
                    // type 0 maps to "operator", 1 to "admin", and any other value to "developer".
                    if (type == 0)
                    {
                        user = "operator";
                    } else if (type == 1)
                    {
                        user = "admin";
                    } else
                    {
                        user = "developer";
                    }

                    // PostLogin returns PostMessage's result, which is 0 on an OK reply; NONE also
                    // has the value 0, so this compares with a successful login.
                    if (await PostLogin(user, pswd) == (int)APIRESPONSECODE.NONE)
                    {

                        // The session id comes from the reply that SendPostAPI stored in _postRes
                        // during the login just above.
                        _SessionId = _postRes.response.sessionid;

                        // The push socket is only connected while it is fresh. One left over in
                        // another state is skipped, and the login still counts as success.
                        if (_PUSH_Client.State == System.Net.WebSockets.WebSocketState.None)
                        {
                            var uriWSPush = new UriBuilder("wss", ip);
                            uriWSPush.Path = "push";
                            uriWSPush.Query = _SessionId;

                            var taskWSPush = _PUSH_Client.ConnectAsync(uriWSPush.Uri, CancellationToken.None);
                            // Same five-second race as for the request socket, with the socket
                            // state deciding the outcome.
                            var completedWSPush = await Task.WhenAny(taskWSPush, Task.Delay(5000));

                            // A push socket that fails to open undoes everything: logout, closing
                            // and clearing of both sockets, and a false return.
                            if (_PUSH_Client.State != System.Net.WebSockets.WebSocketState.Open)
                            {
                                //タイムアウトと考えて_PUSH_Clientを廃棄する
                                await PostLogout();
                                await this._RW_Client.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "接続時異常終了(_RW_Client)", CancellationToken.None);
                                await Task.Delay(SLEEP_TIME);
                                _RW_Client.Dispose();
                                _RW_Client = null;
                                _PUSH_Client.Dispose();
                                _PUSH_Client = null;

                                return reslt;
                            } else
                            {
                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "サーバー接続2(_RW_Client)");
                                // The push reader starts only after the socket is open; its task
                                // isn't awaited.
                                StartReceivePushAsync();
                            }


                        }

                        // Success is reported only after both login and push setup, and
                        // ConnectStatus is set at the same time.
                        reslt = true;
                        this.ConnectStatus = true;

                    } else
                    {
                        //認証失敗ならば切断
                        await this._RW_Client.CloseOutputAsync(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, "接続時異常終了(_RW_Client)", CancellationToken.None);
                        // After a failed login the request socket is closed and cleared so the
                        // next Connect starts over. The push socket is left as it was, and the two
                        // login flags tell the caller why it failed.
                        await Task.Delay(SLEEP_TIME);
                        _RW_Client.Dispose();
                        _RW_Client = null;
                        reslt = false;
                    }

                } else
                {
                    // The request socket was already connected, so no new login is done.
                    reslt = true;
                }
                return reslt;
            }
            catch (Exception ex)
            {
                //WebSocketのインスタンスの破棄
                if (_RW_Client != null)
                {
                    // On any exception both sockets are disposed and cleared without close frames,
                    // and false is returned.
                    _RW_Client.Dispose();
                    _RW_Client = null;
                }
                if (_PUSH_Client != null)
                {
                    _PUSH_Client.Dispose();
                    _PUSH_Client = null;
                }

                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);

                return false;
            }
        }

        /// <summary>
        /// 
        /// 共通送信メソッド(Post)
        /// 
        /// </summary>
        /// <param name="cmd">送信するコマンド</param>
        /// <param name="param">送信するサブコマンド</param>
        /// <returns></returns>
        private async Task<APIRESPONSECODE> SendPostAPI(string cmd, string param)
        {
            // Starts at ERROR, so a send that never happens, for example when the socket is null
            // or not open, returns ERROR.
            APIRESPONSECODE resCode = APIRESPONSECODE.ERROR;

            // The payload is encoded before the try, and it goes out as one complete text frame.
            var snd = new ArraySegment<byte>(Encoding.UTF8.GetBytes(param));

            try
            {
                // For login the command name is logged in place of the body, so the password
                // digest never reaches the log.
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "[SEND] " + (cmd == "account/login" ? cmd : param));

                //見本に準拠してみる
                if (this._RW_Client != null)
                {
                    if ((_RW_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                        (_RW_Client.State == System.Net.WebSockets.WebSocketState.CloseReceived))
                    {
                        // Clearing before the send keeps a stale reply from an earlier exchange
                        // from being taken as this one's reply.
                        RcvAckBuffer.Clear();
                        await _RW_Client.SendAsync(snd, System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);

                        int timeout = 0;
                        int localTimeout = 0;
                        // file/upload/completion waits 30000 + 20000 = 50000 ms, which is 500
                        // polls at 100 ms; every other command waits Timeout, which is 200 polls
                        // at 20000 ms.
                        if (cmd == "file/upload/completion")
                        {
                            localTimeout = 30 * 1000 + 20000; //規定の数値にオフセットを20000する
                        }
                        else
                        {
                            localTimeout = Timeout;
                        }

                        // Each pass sleeps first, then looks at the queue, so even an instant
                        // reply costs at least one SLEEP_TIME.
                        while (timeout < localTimeout / SLEEP_TIME)
                        {
                            await Task.Delay(SLEEP_TIME);
                            timeout++;

                            // At most one queued message is taken per poll, and its lines are
                            // searched for the reply.
                            if (RcvAckBuffer.Count >= 1)
                            {
                                using (var rs = new StringReader(RcvAckBuffer.Dequeue()))
                                {
                                    while (rs.Peek() > -1)
                                    {
                                        var row = rs.ReadLine();
                                        if (row != null)
                                        {
                                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "row:" + row);
                                            // A line counts as the reply when the command string
                                            // appears anywhere in it, for example when the header
                                            // uri is the same command.
                                            if (row.IndexOf(cmd) != -1)
                                            {
                                                _postRes = JsonSerializer.Deserialize<PostResponse>(row);
                                                // status.code must be a number string; anything else
                                                // makes int.Parse throw, and the catch turns the
                                                // result into ERROR.
                                                resCode = (APIRESPONSECODE)int.Parse(_postRes.status.code);

                                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "code:" + resCode.ToString());
                                                // An action of "404" or "500" in the reply body
                                                // overrides the status code, so a reply with status
                                                // 200 but action "500" reports InternalServerError.
                                                if (_postRes.response.action == "404")
                                                {
                                                    resCode = APIRESPONSECODE.NotFound;
                                                } else if (_postRes.response.action == "500")
                                                {
                                                    resCode = APIRESPONSECODE.InternalServerError;
                                                }

                                                // Only the remote-start reply carries a reason,
                                                // which is copied out for the caller to read through
                                                // Reason.
                                                if (cmd == "operation/remote/start")
                                                {
                                                    if (_postRes.response.reason != null)
                                                    {
                                                        Reason = _postRes.response.reason;
                                                    }
                                                    break;
                                                }
                                                else if (cmd == "account/login")
                                                {
                                                    // The description texts are compared exactly, and
                                                    // each sets only its own flag.
                                                    if (_postRes.response.description == "Unauthorized") //アカウント認証失敗
                                                    {
                                                        _UnauthorizedFlg = true;
                                                    }
                                                    if (_postRes.response.description == "Account Limit Reached") //アカウント最大数
                                                    {
                                                        _UserMaxFlg = true;
                                                    }
                                                    break;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Polling stops once resCode differs from NONE.
                                    if (resCode != APIRESPONSECODE.NONE)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // Reaching the poll limit overwrites whatever resCode holds with TIMEOUT,
                        // and a warning is logged.
                        if (timeout >= localTimeout / SLEEP_TIME)
                        {
                            resCode = APIRESPONSECODE.TIMEOUT;
                            string timeoutStr = "POST タイムアウト:" + cmd;
                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, timeoutStr);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception from send, parse or deserialise ends the exchange with ERROR.
                resCode = APIRESPONSECODE.ERROR;
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
            return resCode;
        }


        /// <summary>
        /// 
        /// 共通送信メソッド(Get)
        /// 
        /// </summary>
        /// <param name="cmd">送信するコマンド</param>
        /// <param name="param">送信するサブコマンド</param>
        /// <returns></returns>
        private async Task<READAPIRESPONSE> SendGetAPI(string cmd, string param)
        {
            // Starts at NONE, so a message with no matching line leaves it at NONE and polling
            // goes on with the next queued message.
            READAPIRESPONSE apiRes = new READAPIRESPONSE(APIRESPONSECODE.NONE);
            APIRESPONSECODE resCode = APIRESPONSECODE.NONE;
            try
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "[SEND] " + param);
                //見本に準拠してみる
                ArraySegment<byte> snd = new ArraySegment<byte>(Encoding.UTF8.GetBytes(param));
                if (this._RW_Client != null)
                {
                    if ((_RW_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                        (_RW_Client.State == System.Net.WebSockets.WebSocketState.CloseReceived))
                    {

                        // Stale replies are dropped before the send so only this exchange's reply
                        // can match.
                        RcvAckBuffer.Clear();
                        await _RW_Client.SendAsync(snd, System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);

                        int timeout = 0;
                        // With Timeout at 20000 this allows 200 polls of 100 ms.
                        while (timeout < Timeout / SLEEP_TIME)
                        {
                            await Task.Delay(SLEEP_TIME);
                            timeout++;

                            if (RcvAckBuffer.Count >= 1)
                            {
                                using (var rs = new StringReader(RcvAckBuffer.Dequeue()))
                                {
                                    while (rs.Peek() > -1)
                                    {
                                        var row = rs.ReadLine();
                                        if (row != null)
                                        {
                                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "row:" + row);
                                            if (row.IndexOf(cmd) != -1)
                                            {
                                                // Numbers sent as JSON strings are accepted, so a
                                                // field like a numeric code may arrive either way.
                                                var option = new JsonSerializerOptions()
                                                {
                                                    NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
                                                     | System.Text.Json.Serialization.JsonNumberHandling.WriteAsString
                                                };

                                                _getRes = JsonSerializer.Deserialize<GetResponse>(row, option);
                                                resCode = (APIRESPONSECODE)int.Parse(_getRes.status.code);

                                                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "code:" + resCode.ToString());

                                                apiRes.ResCode = resCode;

                                                // The raw matching row is returned, and each caller
                                                // deserialises it again into its own reply type.
                                                apiRes.Value = row;

                                                break;
                                            }
                                        }
                                    }
                                    if (apiRes.ResCode != APIRESPONSECODE.NONE)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // Hitting the poll limit reports TIMEOUT regardless of what was matched
                        // before.
                        if (timeout >= Timeout / SLEEP_TIME)
                        {
                            apiRes.ResCode = APIRESPONSECODE.TIMEOUT;
                            string timeoutStr = "GET タイムアウト";
                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, timeoutStr);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // An exception keeps whatever ResCode already held, often NONE; callers treat
                // anything but OK as a failure.
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
            return apiRes;
        }

        /// <summary>
        /// 
        /// 共通送信メソッド(Read)
        /// 
        /// </summary>
        /// <param name="uri">送信するコマンド</param>
        /// <param name="parameter">送信するサブコマンド</param>
        /// <returns></returns>
        private async Task<READAPIRESPONSE> SendReadAPI(string uri, string parameter, bool isAttrAsterisk)
        {
            // Waits like SendGetAPI, but any non-null line in the first message counts as OK; no
            // line is matched against the request or parsed, and Value stays empty.
            READAPIRESPONSE apiRes = new READAPIRESPONSE(APIRESPONSECODE.NONE);
            ArraySegment<byte> snd;
            try
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "[SEND]" + parameter);
                snd = new ArraySegment<byte>(Encoding.UTF8.GetBytes(parameter));
                if (this._RW_Client != null)
                {
                    if ((_RW_Client.State == System.Net.WebSockets.WebSocketState.Open) ||
                        (_RW_Client.State == System.Net.WebSockets.WebSocketState.CloseReceived))
                    {
                        RcvAckBuffer.Clear();
                        await _RW_Client.SendAsync(snd, System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);

                        int timeout = 0;
                        while (timeout < Timeout / SLEEP_TIME)
                        {
                            await Task.Delay(SLEEP_TIME);
                            timeout++;

                            if (RcvAckBuffer.Count >= 1)
                            {
                                using (var rs = new StringReader(RcvAckBuffer.Dequeue()))
                                {
                                    while (rs.Peek() > -1)
                                    {
                                        var row = rs.ReadLine();
                                        if (row != null)
                                        {
                                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "row:" + row);
                                            apiRes.ResCode = APIRESPONSECODE.OK;
                                        }
                                    }
                                    if (apiRes.ResCode != APIRESPONSECODE.NONE)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        if (timeout >= Timeout / SLEEP_TIME)
                        {
                            apiRes.ResCode = APIRESPONSECODE.TIMEOUT;
                            string timeoutStr = "READタイムアウト";
                            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, timeoutStr);
                        }
                    }
                    // Returns right after the exchange; the return at the end covers a null
                    // socket.
                    return apiRes;

                }
            }
            catch (Exception ex)
            {
                apiRes.ResCode = APIRESPONSECODE.ERROR;
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                return apiRes;
            }
            return apiRes;
        }




        #region 本体へのGET

        /// <summary>
        /// UNIT状態取得
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public async Task<int> GetUnitStatus(int unitId)
        {
            // -1 means failure; it becomes 0 once an OK reply has been stored.
            int result = -1;

            // The lock spans the counter bump, the send and the wait, so no other exchange can
            // change the sequence or clear the ack queue in between.
            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "status/unit";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    // Every request body in this class carries the id "100".
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonResponce = JsonSerializer.Deserialize<GetUnitStatusResponse>(response.Value);
                        // A reply without a unit object stores an empty ApiUnitData with empty
                        // model and version, so readers of UnitData don't meet a null.
                        if (jsonResponce.response.unit != null)
                        {
                            UnitData = jsonResponce.response.unit;
                        } else
                        {
                            UnitData = new ApiUnitData();
                            UnitData.model = "";
                            UnitData.version = "";
                        }

                        // The view model is told after UnitData is replaced, so it reads the new
                        // value.
                        UnitContViewModel.Instance.RenewStatus(_stringUri);
                        result = 0;
                    }
                    else
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET ERR UnitStatus");
                    }


                    // The summary line is logged whether the request succeeded or not.
                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

                } catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }

            return result;
        }

        /// <summary>
        /// 状態取得
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetOperStatus()
        {
            // Returns 0 on OK and also on InternalServerError, which leaves UnitStatus unchanged;
            // any other failure returns -1.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "status/operation";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        // Only the unit object of the reply is kept.
                        var jsonRes = JsonSerializer.Deserialize<GetOperationStatusResponse>(response.Value);
                        UnitStatus = jsonRes.response.unit;

                        result = 0;
                    } else
                    {
                        //500はInactive状態なのでErr判定にはしない 機器の仕様変更はされないものと仮定
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err StatusOp");
                    }


                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);


                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }

            return result;

        }

        /// <summary>
        /// SD状態取得
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetSdStatus()
        {
            // Returns the free amount parsed from sd_status.available when action is "200", -501
            // when action is "501", and -1 for any other reply, a failed request or a value that
            // isn't an integer.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "file/sd/status";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = JsonSerializer.Deserialize<GetSdStatusResponse>(response.Value);
                        // The action inside the reply body decides the outcome even though the
                        // status code was already OK.
                        if (jsonRes.response.action == "501")
                        {
                            result = -501;
                        }
                        else if (jsonRes.response.action == "200")
                        {
                            int AvailableMemo = 0;
                            // "1024" gives 1024; a value like "n/a" fails TryParse and leaves -1.
                            if (int.TryParse(jsonRes.response.sd_status.available, out AvailableMemo))
                            {
                                result = AvailableMemo;
                            }
                        }
                    } else
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET ERR SdStatus");
                    }

                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        public string ExtUnit1Addr { set; get; }
        public string ExtUnit2Addr { set; get; }

        public string ExtUnit1Status { set; get; }
        public string ExtUnit2Status { set; get; }

        /// <summary>
        /// 拡張ユニットのアドレス取得 
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetExtUnitAddr()
        {
            // Returns 0 on OK or InternalServerError and -1 otherwise; the results go into
            // ExtUnit1Addr, ExtUnit2Addr, ExtUnit1Status and ExtUnit2Status.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "configuration/unit";
                    string param = "";

                    IncSequence();

                    // Both statuses read "off" unless a reply with extUnit entries replaces them;
                    // the addresses keep their previous values in that case.
                    ExtUnit1Status = VALUE_OFF;
                    ExtUnit2Status = VALUE_OFF;

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = JsonSerializer.Deserialize<GetExtUnitStatusResponse>(response.Value);

                        result = 0;

                        if (jsonRes.response.extUnit != null)
                        {

                            // The reply is expected to hold at least two entries in this order; a
                            // shorter array throws, and the catch logs it.
                            ExtUnit1Addr = jsonRes.response.extUnit[0].ipAddress;
                            ExtUnit2Addr = jsonRes.response.extUnit[1].ipAddress;

                            ExtUnit1Status = jsonRes.response.extUnit[0].status;
                            ExtUnit2Status = jsonRes.response.extUnit[1].status;


                        }
                    } else
                    {
                        //応答が500はなかったときと同義です。 正常化した機器の仕様変更はないという仮定
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err configUnit");
                    }

                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        public GetPlayParamResponse IntrPlayParam
        {
            set; get;
        }

        /// <summary>
        /// 割込指定のファイルの情報を取得する
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetIntrPlayParam()
        {
            // Stores the whole reply object in IntrPlayParam; 0 on OK or InternalServerError, -1
            // otherwise.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "configuration/play";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    // String-encoded numbers in the reply are accepted when deserialising it.
                    var options = new JsonSerializerOptions()
                    {
                        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
                         | System.Text.Json.Serialization.JsonNumberHandling.WriteAsString
                    };

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        IntrPlayParam = JsonSerializer.Deserialize<GetPlayParamResponse>(response.Value, options);

                        result = 0;

                    } else
                    {
                        //送出応答が500の場合正常化した機器ほ仕様変更はないという仮定でエラー判定にしない
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err configPlay");
                    }
                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        public GetFuncParamResponse FuncButtonParam
        {
            set; get;
        }

        /// <summary>
        /// ファンクションボタンの設定を取得する
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetFuncParam()
        {
            // Stores the whole function-button configuration reply in FuncButtonParam; 0 on OK or
            // InternalServerError, -1 otherwise.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "configuration/function";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    var options = new JsonSerializerOptions()
                    {
                        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
                         | System.Text.Json.Serialization.JsonNumberHandling.WriteAsString
                    };

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        FuncButtonParam = JsonSerializer.Deserialize<GetFuncParamResponse>(response.Value, options);

                        result = 0;
                    } else
                    {
                        //送出応答が500の場合正常化した機器ほ仕様変更はないという仮定でエラー判定にしない

                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err FBtn");
                    }

                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        /// <summary>
        /// ファンクションボタンのステータスを取得する
        /// </summary>
        /// <param name="id">ボタンの識別子</param>
        /// <returns></returns>
        public async Task<int> GetFuncBtnStatus(int id)
        {
            // The id argument isn't put into the request; the body carries id "100" like the
            // others. The reply's func array is stored in funcStatus.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "status/function";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    var options = new JsonSerializerOptions()
                    {
                        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
                         | System.Text.Json.Serialization.JsonNumberHandling.WriteAsString
                    };

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = JsonSerializer.Deserialize<GetFuncStatusResponse>(response.Value, options);
                        this.funcStatus = jsonRes.response.func;
                        result = 0;
                    } else
                    {
                        //送出応答が500の場合正常化した機器ほ仕様変更はないという仮定でエラー判定にしない
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err statusBtn");
                    }


                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }


        /// <summary>
        /// 本体の基本情報を取得する
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetSystemConfig()
        {
            // Returns 0 on OK and -1 on any failure; unlike the other GETs, InternalServerError
            // isn't treated as success here.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "configuration/system";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = JsonSerializer.Deserialize<GetModeResponse>(response.Value);

                        // "Normal" or a missing value means normal mode; any other text means
                        // extension mode.
                        if ((jsonRes.response.system == "Normal") || (jsonRes.response.system == null))
                        {
                            this.SystemMode = (int)SYS_MODE.NORMAL;
                        }
                        else
                        {
                            this.SystemMode = (int)SYS_MODE.EXTENSION;
                        }

                        result = 0;
                    } else
                    {
                        //GET ConfigはDTDR-NEXTでは参照データではなくなる。GETはエラー時のKEEPALIVE的な意味合いへ。
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err config");
                    }

                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        public string RcvDateTime;

        /// <summary>
        /// 本体の時間情報を取得する
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetDateTime()
        {
            // Stores the unit's time exactly as the reply gives it, with no parsing, in
            // RcvDateTime.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとPOST
                    string cmd = "operation/datetime";
                    string param = "";

                    IncSequence();

                    var unitReq = new WsIdRequest();
                    unitReq.header = new WsHeader();
                    unitReq.header.method = "GET";
                    unitReq.header.uri = cmd;
                    unitReq.header.sequence = _SequenceNo;
                    unitReq.header.sessionid = _SessionId;
                    unitReq.request = new IdRequestData();
                    unitReq.request.id = "100";

                    param = JsonSerializer.Serialize(unitReq);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = JsonSerializer.Deserialize<GetDateTimeResponse>(response.Value);
                        RcvDateTime = jsonRes.response.datetime;

                        result = 0;
                    } else
                    {

                        //送出応答が500の場合正常化した機器ほ仕様変更はないという仮定でエラー判定にしない
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err Time");
                    }

                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                }
            }
            return result;
        }

        /// <summary>
        /// 手動再生ステータスを取得する
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetManualPlayStatus()
        {
            // Copies the reply's status into ManualPlayStatus; 0 on OK or InternalServerError, -1
            // otherwise. Unlike the other GETs, an exception is logged as one full text.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    //上記コマンドセットのもとGET
                    string cmd = "status/play";
                    string param = "";

                    IncSequence();

                    var reqData = new WsIdRequest();
                    reqData.header = new WsHeader();
                    reqData.header.method = "GET";
                    reqData.header.uri = cmd;
                    reqData.header.sequence = _SequenceNo;
                    reqData.header.sessionid = _SessionId;
                    reqData.request = new IdRequestData();
                    reqData.request.id = "100";

                    param = JsonSerializer.Serialize(reqData);

                    READAPIRESPONSE response = await SendGetAPI(cmd, param);
                    if (response.ResCode == APIRESPONSECODE.OK)
                    {
                        var jsonRes = System.Text.Json.JsonSerializer.Deserialize<GetResponse>(response.Value);

                        ManualPlayStatus = jsonRes.response.status;

                        result = 0;
                    }
                    else
                    {
                        if (response.ResCode == APIRESPONSECODE.InternalServerError)
                        {
                            result = 0;
                        }
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, "GET Err statusPlay");
                    }
                    string tt = "GET:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
                }
                catch (Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR,ex.ToString());
                }
            }
            return result;
        }


        /// <summary>
        /// 本体へのPOSTを設定する
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostMessage(string cmd, string param)
        {
            // Sends one prepared POST under the lock and maps the outcome: 0 for OK, 500 or 404 as
            // themselves, 403 only for the audio-list request, 401 only for login, and -1 for
            // everything else, including TIMEOUT and ERROR.
            int result = -1;

            using (await asyncLock.LockAsync())
            {
                try
                {
                    APIRESPONSECODE code = await SendPostAPI(cmd, param);

                    if (code == APIRESPONSECODE.OK)
                    {
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, "POST MESSAGE OK");

                        result = 0;
                    }
                    else
                    {
                        string tt = "Err_" + cmd + "_" + code.ToString();
                        MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.WARN, tt);


                        // Callers compare these returns with the enum values, for example
                        // PushFileCategory checking Forbidden after an sd audio-list request.
                        if (code == APIRESPONSECODE.InternalServerError)
                        {
                            result = (int)APIRESPONSECODE.InternalServerError;
                        }
                        else if (code == APIRESPONSECODE.NotFound)
                        {
                            result = (int)APIRESPONSECODE.NotFound;
                        }
                        else if (code == APIRESPONSECODE.Forbidden)
                        {
                            if (cmd == "file/request/audiolist")
                            {
                                result = (int)APIRESPONSECODE.Forbidden;
                            }
                        }
                        else if (code == APIRESPONSECODE.Unauthorized)
                        {
                            if (cmd == "account/login")
                            {
                                result = (int)APIRESPONSECODE.Unauthorized;
                            }
                        }
                    }

                }
                catch(Exception ex)
                {
                    MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR,ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// ログイン要求
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<int> PostLogin(string user, string password)
        {

            // Login is the only request built with sequence 0 and no session id, since the session
            // id only exists once this reply arrives.
            string cmd = "account/login";

            // The counter restarts here, so the first request after login is numbered 1.
            _SequenceNo = 0;

            var loginReq = new LoginReq();
            loginReq.header = new WsHeader();
            loginReq.header.method = "POST";
            loginReq.header.uri = cmd;
            loginReq.header.sequence = 0;
            loginReq.header.sessionid = "";
            loginReq.request = new AccountData();
            loginReq.request.account = new AccountParam();
            loginReq.request.account.user = user;
            loginReq.request.account.password = password;

            string param = JsonSerializer.Serialize(loginReq);

            // The reply is matched by the "account/login" substring and sets _UnauthorizedFlg or
            // _UserMaxFlg from its description.
            int res = await this.PostMessage(cmd, param);

            string status = "POST:" + cmd;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, status);

            return res;
        }

        /// <summary>
        /// ログアウト要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostLogout()
        {
            // Header-only request with the current session id; DisConnect, Connect's failure path
            // and any caller can send it.
            string cmd = "account/logout";

            IncSequence();

            var pstLogout = new WsHeaderOnly();
            pstLogout.header = new WsHeader();
            pstLogout.header.method = "POST";
            pstLogout.header.uri = cmd;
            pstLogout.header.sequence = _SequenceNo;
            pstLogout.header.sessionid = _SessionId;

            string param = JsonSerializer.Serialize(pstLogout);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// Header-only request with the current session; returns PostMessage's mapped result.
        /// </summary>
        public async Task<int> PostVerification()
        {
            string cmd = "account/verification";

            IncSequence();

            WsHeaderOnly pstVer = new WsHeaderOnly();
            pstVer.header = new WsHeader();
            pstVer.header.method = "POST";
            pstVer.header.uri = cmd;
            pstVer.header.sequence = _SequenceNo;
            pstVer.header.sessionid = _SessionId;

            string param = JsonSerializer.Serialize(pstVer);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);
            return res;
        }

        /// <summary>
        /// 本体リセット要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostRebootUnit(int num)
        {
            // The num argument isn't sent; the body carries id "100".
            string cmd = "operation/reboot/unit";

            IncSequence();

            var reboot = new WsIdRequest();
            reboot.header = new WsHeader();
            reboot.header.method = "POST";
            reboot.header.uri = cmd;
            reboot.header.sequence = _SequenceNo;
            reboot.header.sessionid = _SessionId;
            reboot.request = new IdRequestData();
            reboot.request.id = "100";

            string param = JsonSerializer.Serialize(reboot);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 音源ファイル情報要求初期化
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostAudioFileInit()
        {
            // Id-only request; returns PostMessage's mapped result.
            string cmd = "file/request/init";

            IncSequence();

            var initInfo = new WsIdRequest();
            initInfo.header = new WsHeader();
            initInfo.header.method = "POST";
            initInfo.header.uri = cmd;
            initInfo.header.sequence = _SequenceNo;
            initInfo.header.sessionid = _SessionId;
            initInfo.request = new IdRequestData();
            initInfo.request.id = "100";

            string param = JsonSerializer.Serialize(initInfo);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 拡張ユニットのアドレス設定
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <param name="status1"></param>
        /// <param name="status2"></param>
        /// <returns></returns>
        public async Task<int> PostExtUnitAddr(string unit1, string unit2, string status1, string status2)
        {
            // Builds a two-entry array, unit1 and status1 first and unit2 and status2 second, the
            // same order GetExtUnitAddr reads back.
            string cmd = "configuration/unit";

            IncSequence();

            var reqUnit = new WsUnitRequest();
            reqUnit.header = new WsHeader();
            reqUnit.header.method = "POST";
            reqUnit.header.uri = cmd;
            reqUnit.header.sequence = _SequenceNo;
            reqUnit.header.sessionid = _SessionId;
            reqUnit.request = new UnitRequestData();
            reqUnit.request.extUnit = new UnitArray[2];
            reqUnit.request.extUnit[0] = new UnitArray();
            reqUnit.request.extUnit[0].ipAddress = unit1;
            reqUnit.request.extUnit[0].status = status1;
            reqUnit.request.extUnit[1] = new UnitArray();
            reqUnit.request.extUnit[1].ipAddress = unit2;
            reqUnit.request.extUnit[1].status = status2;

            string param = JsonSerializer.Serialize(reqUnit);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 基本動作設定
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public async Task<int> PostSystemConfig(bool ext)
        {
            // The flag picks the text: true sends "Extension", false sends "Normal", the two
            // values GetSystemConfig tells apart.
            string cmd = "configuration/system";

            IncSequence();


            var reqSys = new WsSystemRequest();
            reqSys.header = new WsHeader();
            reqSys.header.method = "POST";
            reqSys.header.uri = cmd;
            reqSys.header.sequence = _SequenceNo;
            reqSys.header.sessionid = _SessionId;
            reqSys.request = new SystemRequestData();

            if (ext)
                reqSys.request.system = "Extension";
            else
                reqSys.request.system = "Normal";

            string param = JsonSerializer.Serialize(reqSys);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 時刻情報設定
        /// </summary>
        /// <param name="time"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public async Task<int> PostDatetime(DateTime time, int unit)
        {
            string cmd = "operation/datetime";

            IncSequence();


            var reqTime = new WsTimeRequest();
            reqTime.header = new WsHeader();
            reqTime.header.method = "POST";
            reqTime.header.uri = cmd;
            reqTime.header.sequence = _SequenceNo;
            reqTime.header.sessionid = _SessionId;
            reqTime.request = new TimeRequestData();
            reqTime.request.id = "100";
            // Format gives a four-digit year, two-digit month and day, and a 24-hour time. In .NET
            // format strings the slash and colon stand for the current culture's separators.
            reqTime.request.datetime = time.ToString("yyyy/MM/dd HH:mm:ss");

            string param = JsonSerializer.Serialize(reqTime);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 強制動作モード要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostRemoteStart()
        {
            // Header-only request; SendPostAPI copies the reply's reason into Reason for this
            // command.
            string cmd = "operation/remote/start";

            IncSequence();


            var pushRmt = new WsHeaderOnly();
            pushRmt.header = new WsHeader();
            pushRmt.header.method = "POST";
            pushRmt.header.uri = cmd;
            pushRmt.header.sequence = _SequenceNo;
            pushRmt.header.sessionid = _SessionId;

            string param = JsonSerializer.Serialize(pushRmt);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 強制動作停止要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostRemoteStop()
        {
            string cmd = "operation/remote/stop";

            IncSequence();


            var pstRmtStp = new WsHeaderOnly();
            pstRmtStp.header = new WsHeader();
            pstRmtStp.header.method = "POST";
            pstRmtStp.header.uri = cmd;
            pstRmtStp.header.sequence = _SequenceNo;
            pstRmtStp.header.sessionid = _SessionId;

            string param = JsonSerializer.Serialize(pstRmtStp);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// スケジュール開始要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostScheduleStart()
        {
            // Id-only request; returns PostMessage's mapped result.
            string cmd = "system/start";

            IncSequence();


            var pstSchStart = new WsIdRequest();
            pstSchStart.header = new WsHeader();
            pstSchStart.header.method = "POST";
            pstSchStart.header.uri = cmd;
            pstSchStart.header.sequence = _SequenceNo;
            pstSchStart.header.sessionid = _SessionId;
            pstSchStart.request = new IdRequestData();
            pstSchStart.request.id = "100";

            string param = JsonSerializer.Serialize(pstSchStart);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// スケジュール停止要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostScheduleStop()
        {
            string cmd = "system/stop";

            IncSequence();

            var pstSchStp = new WsIdRequest();
            pstSchStp.header = new WsHeader();
            pstSchStp.header.method = "POST";
            pstSchStp.header.uri = cmd;
            pstSchStp.header.sequence = _SequenceNo;
            pstSchStp.header.sessionid = _SessionId;
            pstSchStp.request = new IdRequestData();
            pstSchStp.request.id = "100";

            string param = JsonSerializer.Serialize(pstSchStp);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }


        /// <summary>
        /// ファンクション設定
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public async Task<int> PostFuncStart(int no)
        {
            // The button number is sent as a string, so 3 goes out as "3".
            string cmd = "operation/function/push";

            IncSequence();

            var pstFunc = new WsFuncNoRequest();
            pstFunc.header = new WsHeader();
            pstFunc.header.method = "POST";
            pstFunc.header.uri = cmd;
            pstFunc.header.sequence = _SequenceNo;
            pstFunc.header.sessionid = _SessionId;
            pstFunc.request = new FuncRequestData();
            pstFunc.request.id = "100";
            pstFunc.request.no = no.ToString();


            string param = JsonSerializer.Serialize(pstFunc);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 試聴開始要求
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<int> PostPlayStart(RemotePlayInfo item)
        {
            // The caller's RemotePlayInfo becomes the request body unchanged.
            string cmd = "operation/play/start";

            IncSequence();

            var pstPlay = new WsPlayRequest();
            pstPlay.header = new WsHeader();
            pstPlay.header.method = "POST";
            pstPlay.header.uri = cmd;
            pstPlay.header.sequence = _SequenceNo;
            pstPlay.header.sessionid = _SessionId;
            pstPlay.request = item;

            string param = JsonSerializer.Serialize(pstPlay);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 試聴停止要求
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostPlayStop()
        {
            // Header-only request; returns PostMessage's mapped result.
            string cmd = "operation/play/stop";

            IncSequence();


            WsHeaderOnly pstPlay = new WsHeaderOnly();
            pstPlay.header = new WsHeader();
            pstPlay.header.method = "POST";
            pstPlay.header.uri = cmd;
            pstPlay.header.sequence = _SequenceNo;
            pstPlay.header.sessionid = _SessionId;

            string param = JsonSerializer.Serialize(pstPlay);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// アップデート要求
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public async Task<int> PostUpdate(int num, string filename)
        {
            // num isn't sent; only the file name is.
            string cmd = "update/start";

            IncSequence();

            var pstUpd = new WsFileNameRequest();
            pstUpd.header = new WsHeader();
            pstUpd.header.method = "POST";
            pstUpd.header.uri = cmd;
            pstUpd.header.sequence = _SequenceNo;
            pstUpd.header.sessionid = _SessionId;
            pstUpd.request = new FileNameRequestData();
            pstUpd.request.id = "100";
            pstUpd.request.filename = filename;

            string param = JsonSerializer.Serialize(pstUpd);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// Kind of the most recent file request. PushFileCategory reads it when the ready push
        /// arrives, so a new request sent before that push changes how the earlier file is handled.
        /// </summary>
        private int reqFileType;

        /// <summary>
        /// Target folder for saved log and config archives; only the log and config requests set
        /// it.
        /// </summary>
        private string reqFilePath;

        /// <summary>
        /// システムログファイルリクエスト
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="filename"></param>
        /// <param name="zip"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> PostReqSysLog(string unit, string filename, bool zip, string path)
        //ログ自体は圧縮されているので、ZIPを指定すると、ファイルにもZIPつけて作成しようとしてNGだったので、コピーの方式を変更
        {
            // zip true makes the downloaded file get copied out as a .zip. SYS_LOG has no case in
            // PushFileCategory, so a plain system log stays in the temp download folder.
            if (zip)
            {
                reqFileType = (int)FILE_TYPE.LOG_ZIP;
            }
            else
            {
                reqFileType = (int)FILE_TYPE.SYS_LOG;
            }

            string cmd = "file/request/log/system";

            IncSequence();

            // Must be set before the request, because the ready push that uses it can arrive as
            // soon as the reply does.
            reqFilePath = path;

            var req = new WsFileNameRequest();
            req.header = new WsHeader();
            req.header.method = "POST";
            req.header.uri = cmd;
            req.header.sequence = _SequenceNo;
            req.header.sessionid = _SessionId;
            req.request = new FileNameRequestData();
            req.request.id = "100";
            req.request.filename = filename;

            string param = JsonSerializer.Serialize(req);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// ユーザログファイルリクエスト
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="filename"></param>
        /// <param name="zip"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> PostReqUserLog(string unit, string filename, bool zip, string path)
        {
            // zip true routes the file to the .zip copy; false routes it to RcvLogData as a user
            // log.
            if (zip)
            {
                reqFileType = (int)FILE_TYPE.LOG_ZIP;
            }
            else
            {
                reqFileType = (int)FILE_TYPE.USR_LOG;
            }

            string cmd = "file/request/log/user";

            IncSequence();

            reqFilePath = path;

            var req = new WsFileNameRequest();
            req.header = new WsHeader();
            req.header.method = "POST";
            req.header.uri = cmd;
            req.header.sequence = _SequenceNo;
            req.header.sessionid = _SessionId;
            req.request = new FileNameRequestData();
            req.request.id = "100";
            req.request.filename = filename;

            string param = JsonSerializer.Serialize(req);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 辞書ファイルリクエスト
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="filename"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> PostReqFileUserLog(string unit, string filename, string path)
        {
            // Marked as a user log, so PushFileCategory hands it to RcvLogData after download.
            reqFileType = (int)FILE_TYPE.USR_LOG;

            string cmd = "file/request/logfile/user";

            IncSequence();

            reqFilePath = path;

            var req = new WsFileNameRequest();
            req.header = new WsHeader();
            req.header.method = "POST";
            req.header.uri = cmd;
            req.header.sequence = _SequenceNo;
            req.header.sessionid = _SessionId;
            req.request = new FileNameRequestData();
            req.request.id = "100";
            req.request.filename = filename;

            string param = JsonSerializer.Serialize(req);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }


        /// <summary>
        /// ログリストファイルリクエスト
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public async Task<int> PostReqLogList(string unit, string filename)
        {
            // The log list is handed to RcvLogData with 0; reqFilePath isn't changed.
            reqFileType = (int)FILE_TYPE.LIST_LOG;

            string cmd = "file/request/loglist/user";

            IncSequence();

            var reqList = new WsFileNameRequest();
            reqList.header = new WsHeader();
            reqList.header.method = "POST";
            reqList.header.uri = cmd;
            reqList.header.sequence = _SequenceNo;
            reqList.header.sessionid = _SessionId;
            reqList.request = new FileNameRequestData();
            reqList.request.id = "100";
            reqList.request.filename = filename;

            string param = JsonSerializer.Serialize(reqList);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }


        /// <summary>
        /// 機器設定ファイルリクエスト
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="filename"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<int> PostReqConfig(string unit, string filename, string path)
        {
            // Marks the request as a config download so PushFileCategory copies the file to
            // reqFilePath under _SetupSaveName.
            reqFileType = (int)FILE_TYPE.CONFIG;

            string cmd = "file/request/configuration";

            IncSequence();

            reqFilePath = path;

            var reqConfig = new WsFileNameRequest();
            reqConfig.header = new WsHeader();
            reqConfig.header.method = "POST";
            reqConfig.header.uri = cmd;
            reqConfig.header.sequence = _SequenceNo;
            reqConfig.header.sessionid = _SessionId;
            reqConfig.request = new FileNameRequestData();
            reqConfig.request.id = "100";
            reqConfig.request.filename = filename;

            string param = JsonSerializer.Serialize(reqConfig);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// プレイリストファイルリクエスト
        /// </summary>
        /// <param name="list"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public async Task<int> PostReqPlaylist(string list, string filename)
        {
            // Marks a playlist download. PushFileCategory uses the returned file name to chain
            // from the chime list to the bgm list.
            reqFileType = (int)FILE_TYPE.PLAYLIST;

            string cmd = "file/request/playlist";

            IncSequence();

            var reqPlaylist = new WsPlaylistRequest();
            reqPlaylist.header = new WsHeader();
            reqPlaylist.header.method = "POST";
            reqPlaylist.header.uri = cmd;
            reqPlaylist.header.sequence = _SequenceNo;
            reqPlaylist.header.sessionid = _SessionId;
            reqPlaylist.request = new PlaylistRequestData();
            reqPlaylist.request.id = "100";
            reqPlaylist.request.list = list;
            reqPlaylist.request.filename = filename;

            string param = JsonSerializer.Serialize(reqPlaylist);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// Remembers which audio list was last requested, so PushFileCategory knows which list to
        /// ask for next.
        /// </summary>
        private string GetAudioListType
        {
            set; get;
        }

        /// <summary>
        /// audiolistリクエスト
        /// </summary>
        /// <param name="type"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public async Task<int> PostReqAudiolist(string type, string filename)
        {
            // Sets the file kind and remembers the list type before sending; a Forbidden reply is
            // passed back as 403 by PostMessage.
            reqFileType = (int)FILE_TYPE.AUDIO_LIST;

            string cmd = "file/request/audiolist";

            IncSequence();

            GetAudioListType = type;

            var reqTypeFile = new WsTypeFileRequest();
            reqTypeFile.header = new WsHeader();
            reqTypeFile.header.method = "POST";
            reqTypeFile.header.uri = cmd;
            reqTypeFile.header.sequence = _SequenceNo;
            reqTypeFile.header.sessionid = _SessionId;
            reqTypeFile.request = new TypeFileRequestData();
            reqTypeFile.request.id = "100";
            reqTypeFile.request.type = type;
            reqTypeFile.request.filename = filename;

            string param = JsonSerializer.Serialize(reqTypeFile);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 音源ファイルリクエスト
        /// </summary>
        /// <param name="src"></param>
        /// <param name="media"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<int> PostReqAudiofile(string src, string media, string type, string name, bool download = true)
        {
            // download false marks a preview, which PushFileCategory does not download.
            if (download == false)
            {
                PlayFileFlg = true;
            }
            else
            {
                PlayFileFlg = false;
            }

            reqFileType = (int)FILE_TYPE.AUDIO_FILE;

            string cmd = "file/request/audiofile";

            IncSequence();

            FileDownloadCompFlg = false;

            var reqFile = new WsFileRequest();
            reqFile.header = new WsHeader();
            reqFile.header.method = "POST";
            reqFile.header.uri = cmd;
            reqFile.header.sequence = _SequenceNo;
            reqFile.header.sessionid = _SessionId;
            reqFile.request = new DetailFileRequestData();
            reqFile.request.id = "100";
            reqFile.request.src = src;
            reqFile.request.media = media;
            reqFile.request.type = type;
            // Only the name without extension is sent, so "bell.wav" goes out as "bell".
            reqFile.request.filename = Path.GetFileNameWithoutExtension(name); //拡張子なしファイル名にして処理

            string param = JsonSerializer.Serialize(reqFile);

            int res = await this.PostMessage(cmd, param);

            // A failed request never leads to a ready push, so the completion flag is raised here
            // instead.
            if (res != 0)
            {
                //リクエスト出すのはボタングレーアウトしてるから、こっちでフラグをおろす
                FileDownloadCompFlg = true;
            }

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 試聴のダウンロードを解除する
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task<int> PostCompDonwload(string file)
        {
            // Tells the unit a ready file has been handled; PushFileCategory sends it after each
            // announced file except the preview case.
            var cmd = "file/download/completion";

            IncSequence();

            var reqComp = new WsFileNameRequest();
            reqComp.header = new WsHeader();
            reqComp.header.method = "POST";
            reqComp.header.uri = cmd;
            reqComp.header.sequence = _SequenceNo;
            reqComp.header.sessionid = _SessionId;
            reqComp.request = new FileNameRequestData();
            reqComp.request.id = "100";
            reqComp.request.filename = file;

            string param = JsonSerializer.Serialize(reqComp);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 登録・更新のためのアップロードを通知する
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<int> PostNotifiUpload(string type, string name, string media = "", string src = "")
        {
            // Sends the upload notice with type and name; media and src default to empty.
            IncSequence();

            var cmd = "file/upload/notification";

            var fileReq = new WsFileRequest();
            fileReq.header = new WsHeader();
            fileReq.header.method = "POST";
            fileReq.header.uri = cmd;
            fileReq.header.sequence = _SequenceNo;
            fileReq.header.sessionid = _SessionId;
            fileReq.request = new DetailFileRequestData();
            fileReq.request.id = "100";
            fileReq.request.src = src;
            fileReq.request.media = media;
            fileReq.request.type = type;
            fileReq.request.filename = name;

            var param = JsonSerializer.Serialize(fileReq);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// アップロード完了を通知する
        /// </summary>
        /// <param name="num">ユニット番号</param>
        /// <param name="file">ファイル名</param>
        /// <returns></returns>
        public async Task<int> PostCompUpload(string num, string file)
        {
            // This command gets the longer 50000 ms wait in SendPostAPI. The num argument isn't
            // sent.
            var cmd = "file/upload/completion";

            IncSequence();

            var fileReq = new WsFileNameRequest();
            fileReq.header = new WsHeader();
            fileReq.header.method = "POST";
            fileReq.header.uri = cmd;
            fileReq.header.sequence = _SequenceNo;
            fileReq.header.sessionid = _SessionId;
            fileReq.request = new FileNameRequestData();
            fileReq.request.id = "100";
            fileReq.request.filename = file;

            var param = JsonSerializer.Serialize(fileReq);

            var res = await this.PostMessage(cmd, param);

            string status = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;
            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, status);

            return res;
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        /// <param name="num"></param>
        /// <param name="file"></param>
        /// <param name="type"></param>
        /// <param name="media"></param>
        /// <returns></returns>
        public async Task<int> PostDeleteFile(string num, string file, string type, string media = "")
        {
            // media defaults to empty; num isn't sent.
            string cmd = "file/delete";

            IncSequence();

            var fileDel = new WsDeleteRequest();
            fileDel.header = new WsHeader();
            fileDel.header.method = "POST";
            fileDel.header.uri = cmd;
            fileDel.header.sequence = _SequenceNo;
            fileDel.header.sessionid = _SessionId;
            fileDel.request = new DeleteRequestData();
            fileDel.request.id = "100";
            fileDel.request.filename = file;
            fileDel.request.type = type;
            fileDel.request.media = media;

            string param = JsonSerializer.Serialize(fileDel);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 試聴のためのファイルアップロードを要求する
        /// </summary>
        /// <param name="list"></param>
        /// <param name="audio"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task<int> PostPreparePlay(string list, string audio, string file)
        {
            // Sends the list, audio and file names that select a file for preview.
            var cmd = "file/trial/request";

            IncSequence();

            var fileTry = new WsTryalRequest();
            fileTry.header.method = "POST";
            fileTry.header.uri = cmd;
            fileTry.header.sequence = _SequenceNo;
            fileTry.header.sessionid = _SessionId;
            fileTry.request = new TryalRequestData();
            fileTry.request.id = "100";
            fileTry.request.list = list;
            fileTry.request.audio = audio;
            fileTry.request.filenae = file;

            string param = JsonSerializer.Serialize(fileTry);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// 試聴用のファイルを削除する
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostDeletePlay()
        {
            // Header-only request; returns PostMessage's mapped result.
            var cmd = "file/trial/delete";

            IncSequence();

            var fileTry = new WsHeaderOnly();
            fileTry.header = new WsHeader();
            fileTry.header.method = "POST";
            fileTry.header.uri = cmd;
            fileTry.header.sequence = _SequenceNo;
            fileTry.header.sessionid = _SessionId;

            var param = JsonSerializer.Serialize(fileTry);

            int res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// chime,bgm,jingleのlistファイルを統合する
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostListMerge()
        {
            // Id-only request; returns PostMessage's mapped result.
            var cmd = "file/request/listmerge";

            IncSequence();

            var reqMerge = new WsIdRequest();
            reqMerge.header = new WsHeader();
            reqMerge.header.method = "POST";
            reqMerge.header.uri = cmd;
            reqMerge.header.sequence = _SequenceNo;
            reqMerge.header.sessionid = _SessionId;
            reqMerge.request = new IdRequestData();
            reqMerge.request.id = "100";

            string param = JsonSerializer.Serialize(reqMerge);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// ファイル転送開始を要求する
        /// </summary>
        /// <returns></returns>
        public async Task<int> PostTransferStart()
        {
            // Id-only request; returns PostMessage's mapped result.
            var cmd = "file/transfer/start";

            IncSequence();

            var reqFileTransStart = new WsIdRequest();
            reqFileTransStart.header = new WsHeader();
            reqFileTransStart.header.method = "POST";
            reqFileTransStart.header.uri = cmd;
            reqFileTransStart.header.sequence = _SequenceNo;
            reqFileTransStart.header.sessionid = _SessionId;
            reqFileTransStart.request = new IdRequestData();
            reqFileTransStart.request.id = "100";

            string param = JsonSerializer.Serialize(reqFileTransStart);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        /// <summary>
        /// Id-only request that pairs with PostTransferStart; returns PostMessage's mapped result.
        /// </summary>
        public async Task<int> PostTransferEnd()
        {
            string cmd = "file/transfer/end";

            IncSequence();

            var reqFileTransEnd = new WsIdRequest();
            reqFileTransEnd.header = new WsHeader();
            reqFileTransEnd.header.method = "POST";
            reqFileTransEnd.header.uri = cmd;
            reqFileTransEnd.header.sequence = _SequenceNo;
            reqFileTransEnd.header.sessionid = _SessionId;
            reqFileTransEnd.request = new IdRequestData();
            reqFileTransEnd.request.id = "100";

            string param = JsonSerializer.Serialize(reqFileTransEnd);

            var res = await this.PostMessage(cmd, param);

            string tt = "POST:" + cmd + ", seq:" + _SequenceNo.ToString() + ", session:" + _SessionId;

            MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, tt);

            return res;
        }

        #endregion

        /// <summary>
        /// Takes the first unit entry of a status/unit push as UnitData; a push without units
        /// leaves it unchanged, and no view is notified.
        /// </summary>
        public void PushAnalyzeUnitStatus(string msg)
        {
            var jsonRes = JsonSerializer.Deserialize<PushUnitStatus>(msg);

            if (jsonRes.header.uri == "status/unit")
            {
                if (jsonRes.push.unit != null)
                {
                    UnitData = jsonRes.push.unit[0];
                }
            }
        }

        /// <summary>
        /// Stores the pushed operating status and refreshes the view's play state.
        /// </summary>
        public void PushAnalyzeUnitStatus2(string msg)
        {
            var jsonRes = JsonSerializer.Deserialize<PushUnitStatus2>(msg);

            if (jsonRes.header.uri == "status/operation")
            {
                if (jsonRes.push.unit != null)
                {
                    //その前回UnitStatusのinfoと違っていて、新しく届いたUnitStatusがoperatingならばManualPlayStatus = stop
                    if(UnitStatus?.status != jsonRes.push.unit.status && jsonRes.push.unit.status == "operating")
                    {
                        // A change into "operating" resets manual play to "stop". Going from
                        // "stopped" to "operating" triggers it, "operating" to "operating"
                        // doesn't, and a null UnitStatus counts as a change.
                        ManualPlayStatus = "stop";
                    }
                    UnitStatus = jsonRes.push.unit;

                    UnitContViewModel.Instance.RenewStatusPlay(_stringUri);
                }
            }


        }

        /// <summary>
        /// Copies the pushed play status and refreshes the view; a push without a body is ignored.
        /// </summary>
        public void PushManualPlayStatus(string msg)
        {
            try
            {
                var jsonRes = JsonSerializer.Deserialize<PushManualPlayStatus>(msg);

                if (jsonRes.header.uri == "status/play")
                {
                    if (jsonRes.push != null)
                    {
                        ManualPlayStatus = jsonRes.push.status;

                        UnitContViewModel.Instance.RenewStatusPlay(_stringUri);
                    }
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }


        /// <summary>
        /// ファンクションボタンの状態を通知
        /// push/funcstat
        /// 
        /// </summary>
        /// <param name="msg"></param>
        public void PushAnalyzeFuncbtn(string msg)
        {
            // Maps the pushed button id to one of the eight status flags; their setters notify
            // bindings and restyle the view.
            try
            {
                var jsonRes = JsonSerializer.Deserialize<PushFuncGetUploadStatus>(msg);

                if (jsonRes.header.uri == "status/function")
                {
                    // The id arrives as text; a non-number throws, and the catch logs it.
                    int id = int.Parse(jsonRes.push.func.id);
                    bool val = false;
                    // Only the exact text "on" means true; any other status, including "unknown",
                    // means false.
                    if (jsonRes.push.func.status == VALUE_ON)
                    {
                        val = true;
                    }

                    //ここでFunctionIdのバージョン差を吸収
                    switch (id)
                    {
                        // Ids outside 1 to 8 match no case and change nothing.
                        case 1:
                            Func1Status = val;
                            break;
                        case 2:
                            Func2Status = val;
                            break;
                        case 3:
                            Func3Status = val;
                            break;
                        case 4:
                            Func4Status = val;
                            break;
                        case 5:
                            Func5Status = val;
                            break;
                        case 6:
                            Func6Status = val;
                            break;
                        case 7:
                            Func7Status = val;
                            break;
                        case 8:
                            Func8Status = val;
                            break;
                    }

                }
            }catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }

        /// <summary>
        /// システムエラーを通知
        /// push/error
        /// </summary>
        /// <param name="msg"></param>
        public void PushAnalyzeSysErr(string msg)
        {
            try
            {
                // The message is deserialised and its uri checked, but nothing else is done with
                // it.
                var jsonRes = JsonSerializer.Deserialize<PushSysErrStatus>(msg);

                if (jsonRes.header.uri == "error/system")
                {
                    //Fan Box Prs Err SoftErrはSerivceモードのみの送信です。通常用途では送信されません
                }

            } catch(Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }

        /// <summary>
        /// ログアウトを通知
        /// push/logout
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public async Task PushLogout(string msg)
        {
            // On a logout push the sockets are closed and the view is told which unit logged out.
            try
            {
                var jsonRes = JsonSerializer.Deserialize<PushLogoutStatus>(msg);

                if (jsonRes.header.uri == "account/logout")
                {
                    //ログアウト通知を受信
                    await DisConnect(); //ソケットは利用不可能なので切断します
                    // UnitData isn't cleared by DisConnect, so its address is still there for the
                    // view call.
                    UnitContViewModel.Instance.Logout(this.UnitData.ip_address);

                }

            } catch(Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
        }

        public void PushUpdateStart(string msg)
        {
            try
            {
                // The push is read with the reply type, and its action decides the status: "200"
                // gives 1 and anything else 0. Progress starts at "0".
                var jsonRes = JsonSerializer.Deserialize<GetUpdateStatusResponse>(msg);

                if (jsonRes.header.uri == "update/start")
                {
                    int status = 0;
                    if (jsonRes.response.action == "200")
                    {
                        status = 1;
                    }

                    UnitContViewModel.Instance.FirmUpStatus(status, UnitData.ip_address, "0");
                }

            } catch(Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }

        public void PushUpdateProgress(string msg)
        {
            // updating, 0-100
            try
            {
                // Reads the first unit entry: status 1 when it says "updating", otherwise 0, plus
                // its progress text of 0 to 100.
                var jsonRes = JsonSerializer.Deserialize<PushUpdateStatus>(msg);

                if (jsonRes.header.uri == "update/status")
                {
                    int status = 0;
                    if (jsonRes.push.unit[0].status == "updating")
                    {
                        status = 1;
                    }
                    //本体リセットへの対応でview側でnullチェックを行うようにする。
                    //FW更新中にエラーが発出された場合、通信途絶エラーを認識できなくなるが、複合確率的に非常に低いのと、プログレスバーが進まずエラー表示が出ているのでよしとする

                    UnitContViewModel.Instance.FirmUpStatus(status, UnitData.ip_address, jsonRes.push.unit[0].progress);
                    // Stored after the view call, so the view gets the progress as an argument
                    // rather than from this property.
                    UpdateProgress = jsonRes.push.unit[0].progress;
                }

            } catch(Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }



        /// <summary>
        /// Shared HTTPS client for downloads and uploads, created once by InitInfo.
        /// </summary>
        private static HttpClient webClient;

        /// <summary>
        /// ファイルダウンロード処理(HTTPS)
        /// </summary>
        /// <param name="getAddr"></param>
        /// <param name="save"></param>
        /// <returns></returns>
        private async Task FileDownload(string getAddr, string save)
        {
            // Streams the response body to the save path only for a 200 reply. Any other status
            // writes nothing, and exceptions are only logged, so the caller can't tell.
            try
            {
                var uri = new Uri(getAddr);
                using (var req = new HttpRequestMessage(HttpMethod.Get, uri))
                using (var res = await webClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                {
                    // Headers are read first, so the body is streamed instead of held in memory.
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        using (var content = res.Content)
                        using (var input = await content.ReadAsStreamAsync())
                        using (var output = new FileStream(save, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // FileMode.Create replaces an existing file of the same name.
                            input.CopyTo(output);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }

        /// <summary>
        /// PRESET等のPUSH通知のリスナ
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public async Task PushFileCategory(string msg)
        {
            // Handles file/download/ready. It downloads the announced file into
            // prjPath\temp\download, files it according to reqFileType, confirms completion with
            // the unit, and may chain the next request. The finally block always restores the
            // cursor and re-enables the view's actions.
            try
            {
                var data = JsonSerializer.Deserialize<PushDownloadReadyStatus>(msg);

                if (data.header.uri == "file/download/ready")
                {
                    // The folder is created when missing.
                    string dlPath = MainViewModel.Instance.prjPath + @"\temp\download";

                    if (!Directory.Exists(dlPath))
                    {
                        Directory.CreateDirectory(dlPath);
                    }

                    string saveName = dlPath + @"\" + data.push.filename;

                    string getAddr = "https://" + this._stringUri + "/download?file_name=" + data.push.filename;

                    Uri uri = new Uri(getAddr);

                    if (webClient != null)
                    {
                        // With no HttpClient the download and filing are skipped, but the
                        // completion request below is still sent.
                        if (this.reqFileType == (int)FILE_TYPE.AUDIO_FILE)
                        {
                            if (PlayFileFlg)
                            {
                                //試聴は試聴フラグをたて、削除を行わない
                                UnitContViewModel.Instance.PreparePlayFlg = true;
                                // A preview only sets the view flag. Returning here skips the
                                // download, the completion request and the chaining, while finally
                                // still runs.
                                return;
                            }
                        }

                        await this.FileDownload(getAddr, saveName);

                        // Kinds without a case, such as SYS_LOG, PLAYLIST and AUDIO_LIST, stay in
                        // the temp folder under the announced name.
                        switch (reqFileType)
                        {
                            case (int)FILE_TYPE.USR_LOG:
                                UnitContViewModel.Instance.RcvLogData((int)FILE_TYPE.USR_LOG);
                                break;

                            case (int)FILE_TYPE.LIST_LOG:
                                // The log list is reported to the view as 0, while a user log is
                                // reported with its own FILE_TYPE value.
                                UnitContViewModel.Instance.RcvLogData(0);
                                break;

                            case (int)FILE_TYPE.LOG_ZIP:
                                // The log archive is copied to reqFilePath\<_LogSaveName>.zip and
                                // the temp file is deleted.
                                string ziplogpath = reqFilePath + @"\" + _LogSaveName + ".zip";
                                File.Copy(saveName, ziplogpath);
                                File.Delete(saveName);

                                break;

                            case (int)FILE_TYPE.CONFIG:
                                string psetpath = reqFilePath + @"\" + _SetupSaveName + ".zip";

                                // An existing target is deleted first because File.Copy without an
                                // overwrite flag throws when the target exists.
                                if (File.Exists(psetpath))
                                {
                                    File.Delete(psetpath);
                                }
                                File.Copy(saveName, psetpath);

                                File.Delete(saveName);

                                break;

                            case (int)FILE_TYPE.AUDIO_FILE:
                                // Audio files stay in the temp folder, and their path is exposed
                                // for the caller.
                                DownloadFilePath = saveName;
                                break;
                        }
                        // Set after any download attempt, including failed ones, because
                        // FileDownload reports no failure.
                        this.FileDownloadCompFlg = true;

                    }
                }

                // The completion goes out even when no download took place, so the unit can
                // release the file.
                var status = await PostCompDonwload(data.push.filename);

                // Chaining happens only when the completion request didn't end with -1.
                if (status != -1)
                {
                    //通信不正の可能性があるので、通信が完了しない限りイベントをトリガしない
                    //通信が異常なら通された場合DL安だが、まあ切断状態ということで

                    if (this.reqFileType == (int)FILE_TYPE.AUDIO_LIST)
                    {
                        // Audio lists are fetched in a chain: preset, then internal, then sd. Each
                        // ready push for one list sends the request for the next.
                        if (this.GetAudioListType == "preset")
                        {
                            await this.PostReqAudiolist("internal", "internal.json");
                        }
                        else if (this.GetAudioListType == "internal")
                        {
                            // A non-zero result for sd ends the chain here, since no sd list will
                            // be announced. A 403 makes the view build its sd list itself, and on
                            // the sound page the received lists are loaded.
                            var sdStatus = await this.PostReqAudiolist("sd", "sd.json");
                            if (sdStatus != 0)
                            {
                                if (MainViewModel.Instance.ShownPageType == "REGIST_SOUND")
                                {
                                    if (sdStatus == (int)APIRESPONSECODE.Forbidden)
                                    {
                                        AudioFileViewModel.Instance.CreateSdList();
                                    }

                                    await AudioFileViewModel.Instance.RcvJsonFile();
                                }
                                // Marks that the audio list fetch is finished, whether or not it
                                // reached sd.
                                UnitContViewModel.Instance._GetAudioJsonList = true;
                            }
                        }
                        else if (this.GetAudioListType == "sd")
                        {
                            //REGIST_SOUND以外ではRcvJsonFile()はデータが保存されないので実施しない
                            if (MainViewModel.Instance.ShownPageType == "REGIST_SOUND")
                            {
                                await AudioFileViewModel.Instance.RcvJsonFile();
                            }
                            UnitContViewModel.Instance._GetAudioJsonList = true;
                            // The sd list ends the chain; the return still runs finally.
                            return;
                        }

                    }
                    else if (this.reqFileType == (int)FILE_TYPE.PLAYLIST)
                    {
                        // Playlists are chained too: the chime list sets its flag and asks for the
                        // bgm list, and the bgm list only sets its flag.
                        if (data.push.filename == "playlist_cma.json")
                        {
                            this._ChimePlaylistGetFlg = true;
                            await this.PostReqPlaylist("bgm", "playlist_bgm.json");
                        }
                        else if (data.push.filename == "playlist_bgm.json")
                        {
                            this._BgmPlaylistGetFlg = true;
                        }
                    }
                    else if (this.reqFileType == (int)FILE_TYPE.AUDIO_FILE)
                    {
                        if (MainViewModel.Instance.ShownPageType == "REGIST_SOUND")
                        {
                            //音付き保存サウンド確認処理が後で来るので、それを待つ。
                        }
                    }
                    else if (this.reqFileType == (int)FILE_TYPE.CONFIG || this.reqFileType == (int)FILE_TYPE.LOG_ZIP)
                    {
                        // Saved config and log archives end the transfer, then a blocking dialog
                        // tells the user the save finished.
                        await UnitContViewModel.Instance.TransferEnd(UnitContViewModel.Instance.EditUnit);
                        Mouse.OverrideCursor = null;
                        MessageWindow messageWindow = new MessageWindow("確認", "保存が完了しました。", (int)MESSAGE_BOX_TYPE.OK)
                        {
                            Owner = MainViewModel.Instance.MainOwner
                        };
                        messageWindow.ShowDialog();
                    }
                }
                return;

            } catch(Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }
            finally
            {
                // The cursor is reset and the view's actions are re-enabled whatever happened
                // above, even after an early return.
                Mouse.OverrideCursor = null;
                UnitContViewModel.Instance.ViewSideActionEnable?.Invoke();
                UnitContViewModel.Instance.UnitCursorWait = 0;
            }

        }



        public void PushUploadError(string msg)
        {
            try
            {
                // Collects the names of entries whose action isn't "200"; the list stays local to
                // this method.
                var jsonRes = JsonSerializer.Deserialize<PushUploadFailStatus>(msg);

                //*エラーが何ファイルもあるかもしれない。そういう場合に備えてカウンターを設置
                string[] fileList = new string[jsonRes.push.unit.Count()];
                if (jsonRes.header.uri == "file/upload/error")
                {
                    int count = 0;
                    //8回飛んでくる
                    foreach (var item in jsonRes.push.unit)
                    {
                        if (item.action != "200")
                        {
                            fileList[count] = item.filename;
                            count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

        }


        /// <summary>
        /// Cleared by GetPlaylist and set by PushFileCategory when the chime and bgm playlists
        /// arrive; callers poll them to know both are in.
        /// </summary>
        private bool _ChimePlaylistGetFlg;
        public bool ChimePlaylistGetFlg
        {
            get { return _ChimePlaylistGetFlg; }
        }
        private bool _BgmPlaylistGetFlg;
        public bool BgmPlaylistGetFlg
        {
            get { return _BgmPlaylistGetFlg; }
        }

        public async Task<int> GetPlaylist(string path)
        {
            // Returns 0 when the chime request was sent, -1 when it got InternalServerError, and 1
            // on an exception. The flags are cleared first so stale values don't signal the new
            // fetch.
            int result = 0;

            try
            {
                //with以降の受信には関数「PushFileCategory」を利用する
                _ChimePlaylistGetFlg = false;
                _BgmPlaylistGetFlg = false;

                var status = await this.PostReqPlaylist("chime", "playlist_cma.json");
                if (status == (int)APIRESPONSECODE.InternalServerError)
                {
                    result = -1;
                }
                return result;
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
                result = 1;
            }
            return result;
        }

        public async Task<int> GetAudioFileList(string type)
        {
            // Always returns 0; the request's result is ignored. The file name is the type plus
            // ".json", so "preset" asks for "preset.json".
            int result = 0;

            var status2 = await this.PostReqAudiolist(type, type + ".json");

            return result;
        }


        //File Up Down
        public async Task<int> FileUpload(String path, string type, string media)
        {
            // Without the shared HttpClient there is nothing to send with, so -1 is returned.
            if (webClient == null)
            {
                return -1;
            }
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // The file is sent as a multipart part named "upfile" with its own file name
                    // and an octet-stream type.
                    var streamContent = new StreamContent(fs);
                    string name = System.IO.Path.GetFileName(path);

                    //新しくフォルダを作成する場合、古いフォルダを削除する場合がある
                    //ファイルの削除・アップロードは別メソッドで実行
                    streamContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
                    {
                        Name = "upfile",
                        FileName = name
                    };
                    streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");

                    var content = new MultipartFormDataContent();
                    content.Add(streamContent);
                    string uploadAddr = "https://" + this.UnitData.ip_address + "/upload";

                    var httpRequest = new HttpRequestMessage(HttpMethod.Post, uploadAddr);
                    httpRequest.Content = content;

                    // The response is not inspected, so the method returns 0 even for an error
                    // status; only exceptions are logged.
                    await webClient.SendAsync(httpRequest);
                }
            }
            catch (Exception ex)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, ex.StackTrace);
            }

            return 0;
        }
    }
}
