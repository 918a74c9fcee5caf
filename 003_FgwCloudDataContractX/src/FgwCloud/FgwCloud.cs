/*
 * Defines request and response pairs exchanged with the cloud service, each marked for
 * data-contract serialization so that only the [DataMember] properties travel. The auth request
 * carries mail, password, platform, version and edition, and its response returns a token that
 * most later requests carry along with a file type, list type, file name or file data. Every
 * response has an int Status and a string Message. The types hold no logic: each property only
 * reads or writes its own backing field. Wire member names equal the property names because no
 * attribute sets Name.
 */
using System.Runtime.Serialization;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
namespace FgwCloud
{
	/// <summary>
	/// 認証情報取得（Request）
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGAuth
	{
		/// <summary>
		/// Serialized as "Mail" because DataMember sets no Name. The private field name never
		/// appears on the wire.
		/// </summary>
		private string MailField;
        /// <summary>
        /// メールアドレス
        /// </summary>
		[DataMemberAttribute()]
		public string Mail
		{
			get
			{
				return this.MailField;
			}
			set
			{
				this.MailField = value;
			}
		}

		/// <summary>
		/// The wire member is named "Passeord", exactly as the property is spelled. Renaming the
		/// property changes the name the service receives.
		/// </summary>
		private string PasseordField;
        /// <summary>
		/// クラウドパスワード
        /// </summary>
 		[DataMemberAttribute()]
		public string Passeord
		{
			get
			{
				return this.PasseordField;
			}
			set
			{
				this.PasseordField = value;
			}
		}

		/// <summary>
		/// Platform is a free-form string, and nothing in this type restricts its values.
		/// </summary>
		private string platformField;
        /// <summary>
        /// 製品識別
        /// </summary>
		[DataMemberAttribute()]
		public string Platform
		{
			get
			{
				return this.platformField;
			}
			set
			{
				this.platformField = value;
			}
		}

		/// <summary>
		/// A caller can fill this from FGCProductInfoUtil.GetVersion(), which returns 23.
		/// </summary>
		private int productVersionField;
		/// <summary>
		/// 製品のバージョン(23:筆ぐるめ)
		/// </summary>
		[DataMemberAttribute()]
		public int ProductVersion
		{
			get
			{
				return this.productVersionField;
			}
			set
			{
				this.productVersionField = value;
			}
		}
		/// <summary>
		/// FGCProductInfoUtil.GetEdition() yields -1 when neither registry hive holds a code, and
		/// nothing here rejects that value.
		/// </summary>
		private int editionField;
		/// <summary>
		/// 製品のエディションコード
		/// </summary>
		[DataMemberAttribute()]
		public int Edition
		{
			get
			{
				return this.editionField;
			}
			set
			{
				this.editionField = value;
			}
		}
	}

	/// <summary>
	/// Response to the auth request. Its Token is the value that later requests in this file carry
	/// in their own Token member.
	/// </summary>
	[DataContractAttribute()]
	public class FGCResponseDataFGAuth
	{
		/// <summary>
		/// DataMember defaults to IsRequired false, so a response that omits Token deserializes
		/// with Token null rather than failing.
		/// </summary>
		private string tokenField;
        /// <summary>
		/// トークン
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// An int defaults to 0, so a response that lacks Status deserializes with 0, the value the
		/// doc comment marks as normal.
		/// </summary>
		private int statusField;
        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Message stays null when the response body has no Message member.
		/// </summary>
		private string messageField;
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 現在の時刻を取得（Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGGetTime
	{
		//※現在FGCFGGetTimeは空のリクエストを指定
	}


	/// <summary>
	/// 現在の時刻を取得（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGGetTime
	{
		/// <summary>
		/// The wire name is lowercase "day" while Time is capitalized. Data-contract names are
		/// case-sensitive, so each casing must match what the service sends.
		/// </summary>
		private string dayField;
        /// <summary>
        /// 日付
        /// </summary>
		[DataMemberAttribute()]
		public string day
		{
			get
			{
				return this.dayField;
			}
			set
			{
				this.dayField = value;
			}
		}

		/// <summary>
		/// Date and time arrive as separate strings, and this type applies no parsing or format to
		/// them.
		/// </summary>
		private string timeField;
        /// <summary>
        /// 時間
        /// </summary>
		[DataMemberAttribute()]
		public string Time
		{
			get
			{
				return this.timeField;
			}
			set
			{
				this.timeField = value;
			}
		}
		/// <summary>
		/// As in the other responses, a missing Status reads as 0.
		/// </summary>
		private int statusField;
        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Holds the service's text for this call, or null when the response omits it.
		/// </summary>
		private string messageField;
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 共有素材リストを取得（Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGDownloadFileList
	{
		/// <summary>
		/// Takes the Token from FGCResponseDataFGAuth. A request built without it still serializes,
		/// with Token null.
		/// </summary>
		private string TokenField;
        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.TokenField;
			}
			set
			{
				this.TokenField = value;
			}
		}

		/// <summary>
		/// ListType accepts any string. The doc comment names the expected values, but nothing here
		/// enforces them.
		/// </summary>
		private string listTypeField;
        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string ListType
		{
			get
			{
				return this.listTypeField;
			}
			set
			{
				this.listTypeField = value;
			}
		}
	}


	/// <summary>
	/// 共有素材リストを取得（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGDownloadFileList
	{
		/// <summary>
		/// FileList holds base64 text, so it must be decoded (for example with
		/// Convert.FromBase64String) to get the list file's bytes.
		/// </summary>
		private string filelistField;
        /// <summary>
        /// リストファイル
        /// (base64encodeしたファイルを受け取る)
        /// </summary>
		[DataMemberAttribute()]
		public string FileList
		{
			get
			{
				return this.filelistField;
			}
			set
			{
				this.filelistField = value;
			}
		}

		/// <summary>
		/// Status and Message follow the same pattern in every response type in this file.
		/// </summary>
		private int statusField;
        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Null when the response carries no Message.
		/// </summary>
		private string messageField;
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 共有素材リストを更新（Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGUpdateFileList
	{
		/// <summary>
		/// The same token string as in the download-list request.
		/// </summary>
		private string tokenField;

        /// <summary>
		/// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// Shares the member name ListType with FGCRequestDataFGDownloadFileList, so the same type
		/// string can be passed to both calls.
		/// </summary>
		private string listtypeField;
        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
 		[DataMemberAttribute()]
		public string ListType
		{
			get
			{
				return this.listtypeField;
			}
			set
			{
				this.listtypeField = value;
			}
		}

		/// <summary>
		/// Must already be base64 text. This property does no encoding, so raw bytes need
		/// Convert.ToBase64String first.
		/// </summary>
		private string filelistField;

        /// <summary>
        /// リストファイル
        /// (base64encode済みのファイルを受け取る)
        /// </summary>
 		[DataMemberAttribute()]
		public string FileList
		{
			get
			{
				return this.filelistField;
			}
			set
			{
				this.filelistField = value;
			}
		}
	}

	/// <summary>
	/// 共有素材リストを更新（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGUpdateFileList
	{
		/// <summary>
		/// The update response carries no data beyond Status and Message.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}


		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 共有素材データを取得（Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGDownloadFile
	{
		/// <summary>
		/// Token from the auth response identifies the caller for this download.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// The backing field lacks the Field suffix used elsewhere. The wire name still comes from
		/// the FileType property.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}


		/// <summary>
		/// FileType and FileName together name the file being requested. The response carries its
		/// content in FileData.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}
	}

	/// <summary>
	/// 共有素材データを取得（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGDownloadFile
	{
		/// <summary>
		/// Base64 text of the requested file, to be decoded before the bytes are written to disk.
		/// </summary>
		private string fileDataField;

        /// <summary>
        /// ファイルデータ
        /// (base64encodeしたファイルを受け取る)
        /// </summary>
		[DataMemberAttribute()]
		public string FileData
		{
			get
			{
				return this.fileDataField;
			}
			set
			{
				this.fileDataField = value;
			}
		}

		/// <summary>
		/// A missing Status deserializes as 0.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 店舗素材データを取得（Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGDownloadStoreFile
	{
		/// <summary>
		/// Unlike the shared-material requests, the store-file request has no Token member, so only
		/// FileType and FileName are serialized.
		/// </summary>
		private string fileTypeField;

        /// <summary>
        /// ファイルの種類
        /// (返却されるファイルデータ）
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileTypeField;
			}
			set
			{
				this.fileTypeField = value;
			}
		}


		/// <summary>
		/// FileName is sent as given. No path handling is done in this type.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// (返却されるファイル名）
        /// </summary>
		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}
	}

	/// <summary>
	/// 店舗素材データを取得（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGDownloadStoreFile
	{
		/// <summary>
		/// Base64 text, with the same three members as FGCResponseDataFGDownloadFile, so the same
		/// decoding applies.
		/// </summary>
		private string fileDataField;

        /// <summary>
        /// ファイルデータ
        /// (base64encodeしたファイルを受け取る)
        /// </summary>
		[DataMemberAttribute()]
		public string FileData
		{
			get
			{
				return this.fileDataField;
			}
			set
			{
				this.fileDataField = value;
			}
		}

		/// <summary>
		/// Reads 0 when absent, like the other responses.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// アップロード（Upload)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGUploadFile
	{
		/// <summary>
		/// Token from the auth response, required in shape by every file-changing request in this
		/// file.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// Uses the same FileType member name as the download, lock, unlock and delete requests.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}


		/// <summary>
		/// FileName is sent unchanged alongside FileType.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}


		/// <summary>
		/// The whole file travels as one base64 string inside the request body. Base64 turns every
		/// 3 bytes into 4 characters, so a 300 KB file becomes about 400 KB of text.
		/// </summary>
		private string fileDataField;

        /// <summary>
        /// ファイルデータ
        /// (base64encodeしたファイルを受け取る)
        /// </summary>
		[DataMemberAttribute()]
		public string FileData
		{
			get
			{
				return this.fileDataField;
			}
			set
			{
				this.fileDataField = value;
			}
		}
	}

	/// <summary>
	/// アップロード（Response)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGUploadFile
	{
		/// <summary>
		/// The upload response reports only Status and Message, with no stored name or id returned.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}


		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// ロック（Lock)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGLockFile
	{
		/// <summary>
		/// Token from the auth response.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// Lock, unlock and delete requests share the Token, FileType and FileName shape, so the
		/// same three values name one file across those calls.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
 		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}


		/// <summary>
		/// FileName is sent as given.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// </summary>
 		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}
	}

	/// <summary>
	/// ロック（Respose)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGLockFile
	{
		/// <summary>
		/// Status is the only outcome of a lock. No lock id comes back, so the unlock request
		/// repeats Token, FileType and FileName instead.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}


		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// アンロック（UnLock)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGUnLockFile
	{
		/// <summary>
		/// Token from the auth response, matching the one sent with the lock request.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// Same member name as in the lock request.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}


		/// <summary>
		/// FileName is sent unchanged.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}
	}

	/// <summary>
	/// アンロック（Respose)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGUnLockFile
	{
		/// <summary>
		/// A missing Status deserializes as 0.
		/// </summary>
		private int statusField;

        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}


		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;

        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// 削除(Delete)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGDeleteFile
	{
		/// <summary>
		/// Token from the auth response.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// The same FileType member as in the other file requests.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGW22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}


		/// <summary>
		/// FileName is sent unchanged.
		/// </summary>
		private string fileNameField;

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
		public string FileName
		{
			get
			{
				return this.fileNameField;
			}
			set
			{
				this.fileNameField = value;
			}
		}


	}

	/// <summary>
	/// 削除(Respose)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGDeleteFile
	{
		/// <summary>
		/// The delete response has only Status and Message.
		/// </summary>
		private int statusField;
        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}

	/// <summary>
	/// パスワード取得(Request)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCRequestDataFGGetZipPasswordFromToken
	{
		/// <summary>
		/// Token from the auth response.
		/// </summary>
		private string tokenField;

        /// <summary>
        /// FGCFGAuth判定結果のトークンを指定
        /// </summary>
		[DataMemberAttribute()]
		public string Token
		{
			get
			{
				return this.tokenField;
			}
			set
			{
				this.tokenField = value;
			}
		}

		/// <summary>
		/// Unlike the download and lock requests, no FileName is sent here, only the token and
		/// FileType.
		/// </summary>
		private string fileType;

        /// <summary>
        /// ファイルの種類
        /// (FGC22標準は"FgwLayout"or"FgwIllust")
        /// </summary>
		[DataMemberAttribute()]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
			set
			{
				this.fileType = value;
			}
		}
	}

	/// <summary>
	/// パスワード取得(Respose)
	/// </summary>
	/// 
	[DataContractAttribute()]
	public class FGCResponseDataFGGetZipPasswordFromToken
	{
		/// <summary>
		/// Password is returned as a plain string. This type does not tie it to Status, so a caller
		/// reads Status before relying on it.
		/// </summary>
		private string passwordField;
        /// <summary>
        /// ZIPパスワード
        /// </summary>
		[DataMemberAttribute()]
		public string Password
		{
			get
			{
				return this.passwordField;
			}
			set
			{
				this.passwordField = value;
			}
		}

		/// <summary>
		/// A missing Status reads as 0.
		/// </summary>
		private int statusField;
        /// <summary>
        /// ステータスコード(0:正常)
        /// </summary>
		[DataMemberAttribute()]
		public int Status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		/// <summary>
		/// Null when the response omits Message.
		/// </summary>
		private string messageField;
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
		[DataMemberAttribute()]
		public string Message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}
	}
}
