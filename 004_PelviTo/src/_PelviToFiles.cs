/*
 * Plain holder classes describe one request, its progress and its result. SDRequestStatus carries
 * an access path, a label, an error message, a progress percent, a cancel flag, a JsonResult and
 * an AutoResetEvent. SDUploadStatus and SDResponseURLStatus each wrap an SDRequestStatus with a
 * method, a content type and a byte array. None of the classes locks its fields, so any ordering
 * between threads rests on the held event or on callers.
 */
using System;
using System.Threading;
using System.Runtime.Serialization.Json;

namespace PelviTo
{
    // Json結果格納用
    public class JsonResult
    {
        // 結果種類
        private Int32 _jsonKind = 0;
        // jsonオブジェクト
        private object _jsonObj = null;

        // コンストラクタ
        public  JsonResult(Int32 jsonKind, object jsonObj)
        {
            this._jsonKind = jsonKind;
            this._jsonObj = jsonObj;
        }
        // プロパティ
        public  Int32 JsonKind { get { return this._jsonKind; } }
        /// <summary>
        /// The kind is fixed at construction, but the object can be replaced later, so the result
        /// can be filled in after the request is made.
        /// </summary>
        public object JsonObj { get { return this._jsonObj; } set { this._jsonObj = value; } }
    }

    // 要求状態格納用
    public class SDRequestStatus
    {
        // 要求アクセスパス
        private String _accessPath = "";
        // 進行中パーセンテージ
        private Int32 _percent;
        // 処理中断フラグ
        private Boolean _cancel;
        // 要求結果
        private JsonResult _jsonResult = null;
        // 要求イベントハンドル
        private AutoResetEvent _event = null;
        // 要求処理名
        private String _lblMessage = "";
        // エラーメッセージ
        private String _errorMessage = "";

        // コンストラクタ
        public SDRequestStatus(String accessPath, JsonResult jsonResult, String lblMessage)
        {
            this._accessPath = accessPath;
            this._jsonResult = jsonResult;
            // The event starts unsignaled, so a waiter blocks until Set is called; each Set
            // releases one waiter and then resets by itself.
            this._event = new AutoResetEvent(false);
            this._lblMessage = lblMessage;
            // A new request starts at zero progress and not cancelled.
            this._percent = 0;
            this._cancel = false;
            // The message starts as an empty string rather than null.
            this._errorMessage = "";
        }
        // プロパティ
        public String AccessPath { get { return this._accessPath; } }
        /// <summary>
        /// The result is settable, so a request may be built before its result exists and be given
        /// one later.
        /// </summary>
        public JsonResult JsonResult { get { return this._jsonResult; } set { this._jsonResult = value; } }
        public AutoResetEvent Event { get { return this._event; } }
        public String LblMessage { get { return this._lblMessage; } }
        public Int32 Percent { get { return this._percent; } set { this._percent = value; } }
        public Boolean Cancel { get { return this._cancel; } set { this._cancel = value; } }
        public String ErrorMessage { get { return this._errorMessage; } set { this._errorMessage = value; } }
    }

    // ファイル格納用
    public class SDUploadStatus
    {
        // アップロード先
        private SDRequestStatus _requestStatus = null;
        // 送信方法
        private String _method = "";
        // コンテンツ種類
        private String _contentsType = "";
        // 送信データ
        private byte[] _data = null;

        // コンストラクタ
        public SDUploadStatus(SDRequestStatus requestStatus, String method, String contentsType, byte[] data)
        {
            // Only the reference is stored, so changes made through this object or through the
            // original object are seen by both.
            this._requestStatus = requestStatus;
            this._method = method;
            this._contentsType = contentsType;
            // The array is kept as given, not copied.
            this._data = data;
        }
        // プロパティ
        public SDRequestStatus RequestStatus { get { return this._requestStatus; } set { this._requestStatus = value; } }
        public String Method { get { return this._method; } }
        public String ContentsType { get { return this._contentsType; } }
        public byte[] Data { get { return this._data; } }
    }

    // 応答ＵＲＬ格納用
    public class SDResponseURLStatus
    {
        // 取得先
        private SDRequestStatus _requestStatus = null;
        // 取得方法
        private String _method = "";
        // コンテンツ種類
        private String _contentsType = "";
        // 取得データ
        private byte[] _data = null;

        // コンストラクタ
        public SDResponseURLStatus(SDRequestStatus requestStatus, String method, String contentsType, byte[] data)
        {
            // Same layout as SDUploadStatus; the shared request object is likewise held by
            // reference.
            this._requestStatus = requestStatus;
            this._method = method;
            this._contentsType = contentsType;
            this._data = data;
        }
        // プロパティ
        public SDRequestStatus RequestStatus { get { return this._requestStatus; } set { this._requestStatus = value; } }
        public String Method { get { return this._method; } }
        public String ContentsType { get { return this._contentsType; } }
        /// <summary>
        /// The stored array itself is returned, so a caller can change its contents.
        /// </summary>
        public byte[] Data { get { return this._data; } }
    }
}
