/*
 * Plain property classes describing the messages of a session-based API about networked units,
 * plus small code-and-label pairs for lists. Replies come in envelopes: PostResponse and each Get*
 * class carry an ApiHeader, an ApiStatus and a response body, while each Push* class carries an
 * ApiHeader and a push body with no status. Bodies are separate classes, and several are shared
 * between envelopes, so one shape serves both a polled reply and a pushed notice. Most values are
 * strings, so numbers, flags and states must be parsed or compared as text by the code that reads
 * them. Only the NameListIp constructor makes a choice; every other member just stores a value.
 */
using DTDR_Next.utl;
using System;

namespace DTDR_Next.model
{
	#region 自分用
	/// <summary>
	/// Shared by every envelope, reply and push alike; sequence is its one numeric field, and the
	/// rest are text.
	/// </summary>
	public class ApiHeader
    {
        public string method { get; set; }

        public string uri { get; set; }

        public int sequence { get; set; }

        public string sessionid { get; set; }
    }

	/// <summary>
	/// Result part of the reply envelopes only; Push* envelopes have no ApiStatus, so code that
	/// checks status cannot expect one on a pushed message.
	/// </summary>
	public class ApiStatus
    {
        public string code { get; set; }

        public string message { get; set; }

        public string details { get; set; }
    }

	#region Post responce
	/// <summary>
	/// Body of PostResponse, one shape for all post replies, which is why login-only and
	/// logout-only fields sit side by side.
	/// </summary>
	public class ApiNormalResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        /* ログインだけ */
        public string sessionid { get; set; }
        /* ログアウトだけ */
        public string reason { get; set; }
    }
	#endregion

	#region Get Responce
	/// <summary>
	/// Body of GetResponse, a broad shape that merges fields the narrower bodies carry one at a
	/// time: func as in ApiFuncStatusResponse, system as in ApiModeResponse, extUnit as in
	/// ApiExtUnitAddrResponse, datetime as in ApiDateTimeResponse and unit as in
	/// ApiUnitStatusResponse. Its error is a plain string array, unlike the structured error
	/// bodies, and ctrlout is a bare array of string arrays rather than UnitCtrlOut objects.
	/// </summary>
	public class ApiGetResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }
        //機能一覧
        public string[] func { get; set; }
        //エラー情報
        public string[] error { get; set; }
        //緊急連絡ステータス
        public string system { get; set; }
        //拡張ユニットアドレス
        public ExtUnitAddr[] extUnit { get; set; }

        //現在時刻情報
        public string datetime { get; set; }
        //ユニットAの現在までに取得した情報一覧
        public string status { get; set; }
        //ユニット情報
        public ApiUnitData unit { get; set; }
        //コントロール出力ステータス詳細
        public string[][] ctrlout { get; set; }

    }

    /// <summary>
    /// Per-unit identity and state, reused by ApiGetResponse, ApiUnitStatusResponse,
    /// ApiUnitStatusData as an array and PushManualPlayStatus. The four state fields hold their
    /// states as text, so matching a state is a string comparison.
    /// </summary>
    public class ApiUnitData
    {
        /// <summary>
        /// ユニットA 固定
        /// </summary>
        public string id { get; set; }

        public string ip_address { get; set; }

        public string mac_address { get; set; }

        public string model { get; set; }

        public string version { get; set; }

        public string manufacture { get; set; }

        /// <summary>
        /// online or offline？
        /// </summary>
        public string connection { get; set; }
        /// <summary>
        /// 未登録、設定中。取得中、正常、エラー停止中
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 未設定、OK、NG、保存中
        /// </summary>
        public string configuration { get; set; }
        /// <summary>
        /// 出力中、待機中
        /// </summary>
        public string power { get; set; }
    }

    /// <summary>
    /// Live activity of a unit, reached through ApiUnitStatusData2 by both PushUnitStatus2 and
    /// GetOperationStatusResponse, so pushed and polled activity share one shape.
    /// </summary>
    public class ApiUnitActStatus
    {

        public string status { get; set; }
        public string audio { get; set; }
        public string priority { get; set; }
    }

    /// <summary>
    /// Body of GetUnitStatusResponse with a single ApiUnitData, whereas the pushed
    /// ApiUnitStatusData carries an array of them.
    /// </summary>
    public class ApiUnitStatusResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public ApiUnitData unit { get; set; }
    }

    /// <summary>
    /// Body of GetIntrPlayResponse; its type, list, audio, vol, repeat, ch and unit fields have the
    /// same types as in RemotePlayInfo.
    /// </summary>
    public class ApiUnitIntrPlayResponse
    {
        public string id { get; set; }
        
        public string action { get; set; }
        
        public string description { get; set; }
        
        public string type { get; set; }
        
        public string list { get; set; }
        
        public string no { get; set; }
        
        public string audio { get; set; }
        
        public string vol { get; set; }
        
        public string repeat { get; set; }
        
        public string[] ch { get; set; }
        
        /// <summary>
        /// One UnitCtrlOut per unit, each holding that unit's control output values.
        /// </summary>
        public UnitCtrlOut[] unit { get; set; }

    }

    /// <summary>
    /// Element type of ApiFuncParamResponse.button.
    /// </summary>
    public class ApiFuncButton
    {
        public string id { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public string paramname { get; set; }
    }
    #endregion
    #endregion



    #region Post response
    /// <summary>
    /// Envelope for post replies; one body type, ApiNormalResponse, is used for every post action.
    /// </summary>
    public class PostResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiNormalResponse response { get; set; }
    }
    #endregion

    #region Get response
    /// <summary>
    /// General get envelope; the other Get* classes repeat its header and status but each has its
    /// own narrower body type.
    /// </summary>
    public class GetResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiGetResponse response { get; set; }
    }


	public class GetUnitStatusResponse
	{
		public ApiHeader header { get; set; }
		public ApiStatus status { get; set; }
		public ApiUnitStatusResponse response { get; set; }
	}

    /// <summary>
    /// The storage figures are strings, so size, used, available and use must be parsed before any
    /// arithmetic or comparison.
    /// </summary>
    public class ApiSdData
    {
        public string size { get; set; }
        public string used { get; set; }
        public string available { get; set; }
        public string use { get; set; }
    }

	public class ApiSdStatusResponse
	{
		public string id { get; set; }

		public string action { get; set; }

		public string description { get; set; }

        public ApiSdData sd_status { get; set; }
	}

	public class GetSdStatusResponse
	{
		public ApiHeader header { get; set; }
		public ApiStatus status { get; set; }
        public ApiSdStatusResponse response { get; set; }
    }

	public class GetIntrPlayResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiUnitIntrPlayResponse response { get; set; }
    }

    public class ApiFuncParamResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public ApiFuncButton[] button { get; set; }
    }

	/// <summary>
	/// func is a plain string array, the same shape as ApiGetResponse.func; the pushed
	/// ApiFuncStatusData instead carries one entry with an id and a status.
	/// </summary>
	public class ApiFuncStatusResponse
	{
		public string id { get; set; }

		public string action { get; set; }

		public string description { get; set; }

        public string[] func { get; set; }
	}

	public class GetFuncStatusResponse
	{
		public ApiHeader header { get; set; }
		public ApiStatus status { get; set; }
		public ApiFuncStatusResponse response { get; set; }
	}

	public class GetFuncParamResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiFuncParamResponse response { get; set; }
    }

    /// <summary>
    /// Body of GetPlayParamResponse; unlike ApiUnitIntrPlayResponse it holds ctrlout as string[][]
    /// with no per-unit UnitCtrlOut array, so code handling both replies reads control outputs in
    /// two forms.
    /// </summary>
    public class ApiPlayParamResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public string type { get; set; }

        public string list { get; set; }

        public string no { get; set; }

        public string audio { get; set; }

        public string vol { get; set; }

        //インターバル再生の場合、単位は分
        public string repeat { get; set; }

        //チャンネル1-4
        public string[] ch { get; set; }

        //コントロール出力操作はpat開始時のみ
        public string[][] ctrlout { get; set; }
    }

    public class GetPlayParamResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiPlayParamResponse response { get; set; }
    }

    /// <summary>
    /// Address and state of one extension unit, shared by ApiGetResponse.extUnit and
    /// ApiExtUnitAddrResponse.extUnit; the address field is named ipAddress here but ip_address in
    /// ApiUnitData.
    /// </summary>
    public class ExtUnitAddr
    {
        public string ipAddress { get; set; }

        public string status { get; set; }
    }

    public class ApiExtUnitAddrResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public ExtUnitAddr[] extUnit { get; set; }
    }

    public class GetExtUnitStatusResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiExtUnitAddrResponse response { get; set; }
    }

    /// <summary>
    /// Element of ApiCtrlinStatusResponse.ctrlin; the input number is text, not an int.
    /// </summary>
    public class CtrlStatusCom
    {
        public string id { get; set; }

        //コントロール入力番号
        public string no { get; set; }
    }

    public class ApiCtrlinStatusResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        //IPアドレスごと
        public CtrlStatusCom[] ctrlin { get; set; }
    }

	public class GetCtrlinStatusResponse
	{
		public ApiHeader header { get; set; }
		public ApiStatus status { get; set; }
		public ApiCtrlinStatusResponse response { get; set; }
	}

	/// <summary>
	/// System error entry; it has no parameter field, unlike UnitErrorComSub.
	/// </summary>
	public class SysErrorComSub
    {
        public string status { get; set; }
        public string code { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Puts system errors under error.system in ApiSysErrResponse as a single object holding one
    /// array.
    /// </summary>
    public class SysErrorCom
    {
        public SysErrorComSub[] system { get; set; }
    }

    /// <summary>
    /// Shared by GetSysErrResponse and PushSysErrStatus, so polled and pushed system errors are
    /// read the same way.
    /// </summary>
    public class ApiSysErrResponse
    {
        //system 固定
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public SysErrorCom error { get; set; }
    }

    public class GetSysErrResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiSysErrResponse response { get; set; }
    }

    public class UnitErrorComSub
    {
        //エラー状態
        public string status { get; set; }

        //エラーコード
        public string code { get; set; }

        //パラメータ情報
        public string parameter { get; set; }

        //テキスト情報
        public string text { get; set; }

    }

    /// <summary>
    /// Unit errors nest one level deeper than system errors: ApiUnitErrResponse.error is an array
    /// of these, each with its own unit array, so reaching every UnitErrorComSub takes two loops.
    /// </summary>
    public class UnitErrorCom
    {
        //機器エラー情報
        public UnitErrorComSub[] unit { get; set; }
    }

    /// <summary>
    /// Shared by GetUnitErrResponse and PushUnitErrStatus.
    /// </summary>
    public class ApiUnitErrResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public UnitErrorCom[] error { get; set; }
    }

    public class GetUnitErrResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiUnitErrResponse response { get; set; }
    }

    /// <summary>
    /// system has the same string form as ApiGetResponse.system.
    /// </summary>
    public class ApiModeResponse
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        //緊急連絡ステータス
        public string system { get; set; }
    }

    public class GetModeResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiModeResponse response { get; set; }
    }

    /// <summary>
    /// datetime stays a string; callers parse it themselves.
    /// </summary>
    public class ApiDateTimeResponse
    {
        public string id {  get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public string datetime { get; set; }
    }

    public class GetDateTimeResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiDateTimeResponse response { get; set; }
    }

	/// <summary>
	/// State of one unit's update; progress is a string, so it must be parsed before any
	/// arithmetic.
	/// </summary>
	public class UpdateStatusCom
    {
        public string id { get; set; }

        public string status { get; set; }

        public string progress { get; set; }
    }

	/// <summary>
	/// Used both as GetUpdateStatusResponse.response and PushUpdateStatus.push, with one
	/// UpdateStatusCom per unit.
	/// </summary>
	public class ApiUpdateStatusResponse
	{
		public string id { get; set; }

		public string action { get; set; }

		public string description { get; set; }

		public UpdateStatusCom[] unit { get; set; }
	}

	public class GetUpdateStatusResponse
	{
		public ApiHeader header { get; set; }

		public ApiStatus status { get; set; }

		public ApiUpdateStatusResponse response { get; set; }
	}

	/// <summary>
	/// status is one string for the whole reply, while PushUploadFailStatus carries a per-unit
	/// array of ApiDownloadStatus.
	/// </summary>
	public class ApiUploadStatusResponse
	{
		public string id { get; set; }

		public string action { get; set; }

		public string description { get; set; }

        public string status { get; set; }
	}

	public class GetUploadStatusResponse
	{
		public ApiHeader header { get; set; }

		public ApiStatus status { get; set; }

		public ApiUploadStatusResponse response { get; set; }
	}
	#endregion

	#region Push response

	/// <summary>
	/// Push body listing several full ApiUnitData records at once, in contrast to
	/// ApiUnitStatusData2, which carries one ApiUnitActStatus.
	/// </summary>
	public class ApiUnitStatusData
    {
        public string id { get; set; }
        public ApiUnitData[] unit { get; set; }
    }

    public class ApiUnitStatusData2
    {
        public string id { get; set; }
        public ApiUnitActStatus unit { get; set; }
    }

    /// <summary>
    /// The two unit-status pushes differ only in body type: an array of unit records here, one
    /// activity record in PushUnitStatus2.
    /// </summary>
    public class PushUnitStatus
    {
        public ApiHeader header { get; set; }

        public ApiUnitStatusData push { get; set; }
    }

    public class PushUnitStatus2
    {
        public ApiHeader header { get; set; }

        public ApiUnitStatusData2 push { get; set; }
    }

    /// <summary>
    /// Declared among the push types but shaped like a Get envelope with status and response; its
    /// body is the same ApiUnitStatusData2 that PushUnitStatus2 pushes.
    /// </summary>
    public class GetOperationStatusResponse
    {
        public ApiHeader header { get; set; }

        public ApiStatus status { get; set; }

        public ApiUnitStatusData2 response { get; set; }
    }

	/// <summary>
	/// Pushes one ApiUnitData directly, without the id wrapper that ApiUnitStatusData adds.
	/// </summary>
	public class PushManualPlayStatus
	{
		public ApiHeader header { get; set; }

		public ApiUnitData push { get; set; }
	}

	public class ApiFuncStatusDataSub
    {
        public string id { get; set; }

        public string status { get; set; }
    }

    /// <summary>
    /// Push body carrying one function's id and status in func.
    /// </summary>
    public class ApiFuncStatusData
    {
        public string id { get; set; }

        public ApiFuncStatusDataSub func { get; set; }
    }


    public class PushFuncGetUploadStatus
    {
        public ApiHeader header { get; set; }

        public ApiFuncStatusData push { get; set; }
    }


    public class PushSysErrStatus
    {
        public ApiHeader header { get; set; }

        public ApiSysErrResponse push { get; set; }
    }


    public class PushUnitErrStatus
    {
        public ApiHeader header { get; set; }

        public ApiUnitErrResponse push { get; set; }
    }

    /// <summary>
    /// A pushed logout carries only a reason, the same field the logout reply fills in
    /// ApiNormalResponse.
    /// </summary>
    public class ApiLogoutResponse
    {
        public string reason { get; set; }
    }

    public class PushLogoutStatus
    {
        public ApiHeader header { get; set; }

        public ApiLogoutResponse push { get; set; }
    }


    public class PushUpdateStatus
    {
        public ApiHeader header { get; set; }

        public ApiUpdateStatusResponse push { get; set; }
    }

    /// <summary>
    /// Used alone by PushDownloadReadyStatus and as array elements of ApiUploadStatus, so one shape
    /// with a filename serves both pushes.
    /// </summary>
    public class ApiDownloadStatus
    {
        public string id { get; set; }

        public string action { get; set; }

        public string description { get; set; }

        public string filename { get; set; }
    }
    public class PushDownloadReadyStatus
    {
        public ApiHeader header { get; set; }

        public ApiDownloadStatus push { get; set; }
    }

    public class ApiUploadStatus
    {
        public ApiDownloadStatus[] unit { get; set; }
    }

    public class PushUploadFailStatus
    {
        public ApiHeader header { get; set; }

        public ApiUploadStatus push { get; set; }
    }

    /// <summary>
    /// Values are strings, so 0 and 1 are compared as text rather than as numbers or booleans.
    /// </summary>
    public class UnitCtrlOut
    {
        //CTRLOUT 0/1
        public string[] ctrlout { get; set; }
    }

    /// <summary>
    /// Play fields without the action and description trio; control outputs use the per-unit
    /// UnitCtrlOut form.
    /// </summary>
    public class RemotePlayInfo
    {
        public string type { get; set; }

        public string list { get; set; }

        public string id { get; set; }

        public string audio { get; set; }

        public string vol { get; set; }

        //インターバル再生の場合、単位は分
        public string repeat { get; set; }

        //チャンネル1-4
        public string[] ch { get; set; }

        public UnitCtrlOut[] unit { get; set; }
    }

    /// <summary>
    /// Date and time are separate strings, so sorting or comparing entries needs both parsed
    /// together.
    /// </summary>
    public class LogInfo
    {
        public string Type { get; set; }
        public string LogParam { get; set; }
        public string RecordingTime { get; set; }
        public string RecordingDate { get; set; }
    }
    #endregion

    /// <summary>
    /// Code paired with a display label; NameListCategory adds a category, NameListObject swaps the
    /// label for a WPF PathGeometry shape, and NameListIp adds an address.
    /// </summary>
    public class NameList
    {
        public NameList(int code, string type)
        {
            this.Code = code;
            this.Type = type;
        }

        public int Code { get; set; }

        public string Type { get; set; }
    }
    public class NameListCategory
    {
        public NameListCategory(int code, string type, string category)
        {
            this.Code = code;
            this.Type = type;
            this.Category = category;
        }

        public int Code { get; set; }

        public string Type { get; set; }

        public string Category { get; set; }
    }

    public class NameListObject
    {
        public NameListObject(int code, System.Windows.Media.PathGeometry type)
        {
            this.Code = code;
            this.Type = type;
        }

        public int Code { get; set; }

        public System.Windows.Media.PathGeometry Type { get; set; }
    }

    public class NameListIp
    {
        /// <summary>
        /// Passing an empty string for type is the same as omitting it. Type then shows the IP
        /// address, so a list entry is never blank when no label is given.
        /// </summary>
        public NameListIp(int code, string ip, string type = "")
        {
            this.Code = code;
            //第三引数が指定されていない場合はIPアドレスをセット
            if(type == "")
            {
                // For example, new NameListIp(1, ip) leaves type at its default and so sets Type
                // to ip.
                this.Type = ip;
            }
            else
            {
                // Reached for any value other than the exact empty string: null becomes Type as
                // null, and a space-only label is kept as given.
                this.Type = type;
            }
            // IpAddr is set on both paths, so the address stays available when Type holds a custom
            // label.
            this.IpAddr = ip;
        }

        public int Code { get; set; }

        public string Type { get; set; }
        
        public string IpAddr { get; set; }
    }
}
