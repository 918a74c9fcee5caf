/*
 * Uploads one local file to a backup folder on the user's OneDrive from a small progress form. The
 * form signs in when it loads and, once shown, runs a BackgroundWorker that reads the file, lists
 * the drive root, finds or creates the backup folder, checks it for a same-named file, opens an
 * upload session, sends the bytes to it and then deletes the session URL. Each network step starts
 * an asynchronous WebClient call that carries an SDRequestStatus as its user state. The completion
 * handlers fill that object's Cancel, ErrorMessage or parsed JSON and set its Event, while the
 * worker thread polls the Event every 100 ms and forwards Percent and the message to the UI. The
 * cancel button only sets _cancel, which the WebClient progress handlers act on, and Result tells
 * the caller the outcome after the form closes.
 */
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

//==========================================================================
// abstract 
//--------------------------------------------------------------------------
// アップロード処理 
// Json処理のLiveConnectClient処理(Get、Post、Put、Uploadx)をRequestヘッダの認証付与に変更

namespace PelviTo {
    public partial class SDUploader:Form {
        /// <summary>
        /// Starts as CANCEL_FORM, so a run the user declines at a confirmation prompt ends as a
        /// cancel. Error paths overwrite it with their own code, and only the last line of a
        /// complete run sets SUCCESS.
        /// </summary>
        private int _result = SDLib.CANCEL_FORM;
        public int Result { get { return _result; } } 
        /// <summary>
        /// Set in the Load handler, and its AccessToken goes into every bearer header. It stays
        /// null when sign-in fails, which is what stops the Shown handler from starting the upload.
        /// </summary>
        LiveConnectSession _session = null;

        /// <summary>
        /// Written on the UI thread by the cancel button and read by the WebClient progress
        /// handlers, which cancel the request in flight. The progress display also reads it.
        /// </summary>
        private bool _cancel = false;
        string _uploadFile = "";
        /// <summary>
        /// When true, the file is sent as Base64 text under a .txt name; when false, its raw bytes
        /// are sent.
        /// </summary>
        bool _uploadText = true;

        public SDUploader( string strFile, string strTxtZip ) {
            _uploadFile = strFile;

            // The match is exact and case-sensitive, so "/t", null or any other value selects the
            // raw upload.
            if( strTxtZip == "/T" )
                _uploadText = true;
            else
                _uploadText = false;

            InitializeComponent();

            // This 0–100 range matches WebClient's ProgressPercentage, and every progress handler
            // clamps or filters against these bounds.
            PrBar.Minimum = 0;
            PrBar.Maximum = 100;
        }

        //=============================================================
        void uploadRequestASync( SDUploadStatus sdus, bool bAuth=true ) {
            // Returns at once; the outcome arrives in uploadDataCompleted, which signals
            // sdus.RequestStatus.Event. bAuth is false only for the upload-session PUT, which is
            // sent without the bearer header.
            WebClient wc = new WebClient();
            //認証トークン付与が必要な場合
            if( bAuth ) {
                wc.Headers.Add( "Authorization", "Bearer " + _session.AccessToken );
            }
            // Declares the whole body as one range. For 1,000 bytes this gives "bytes 0-999/1000";
            // with empty Data it becomes "bytes 0--1/0".
            wc.Headers.Add( "Content-Range", "bytes 0-" + (sdus.Data.Length - 1) + "/" + sdus.Data.Length );
            // An empty ContentsType leaves the Content-Type header off.
            if( sdus.ContentsType != "" ) {
                wc.Headers.Add( "Content-Type", sdus.ContentsType );
            }
            wc.Encoding = System.Text.Encoding.UTF8;

            wc.UploadProgressChanged += new UploadProgressChangedEventHandler( uploadProgressChanged );
            wc.UploadDataCompleted += new UploadDataCompletedEventHandler( uploadDataCompleted );
            // The status object goes along as user state so the shared handlers know what to
            // update. The WebClient is disposed in the completion handler, not here.
            wc.UploadDataAsync( new Uri( sdus.RequestStatus.AccessPath ), sdus.Method, sdus.Data, sdus.RequestStatus );
        }

        //----------------------------------------------------
        public void uploadProgressChanged( object sender, UploadProgressChangedEventArgs e )
        {      
            // This handler only updates Percent; the worker's polling loop is what passes it on to
            // the progress bar.
            SDRequestStatus sdrs = (SDRequestStatus)e.UserState;
            // A value outside 0–100 is ignored, so Percent keeps its previous value.
            if( ( PrBar.Minimum <= e.ProgressPercentage ) && ( e.ProgressPercentage <= PrBar.Maximum ) )
                sdrs.Percent = e.ProgressPercentage;
            
            // The cancel flag takes effect only at the next progress event of a running request.
            // CancelAsync then makes the completion handler run with Cancelled set.
            if( _cancel ) {
                sdrs.Percent = 0;
                ((WebClient)sender).CancelAsync();
            }
        }

        //----------------------------------------------------
        private void getURL( SDUploadStatus sdus, string Message ) {

            // Works like uploadRequestASync but sends a string body, always adds the bearer
            // header, and reports to uploadStringCompleted.
            WebClient wc = new WebClient();
            //認証必要
            wc.Headers.Add( "Authorization", "Bearer " + _session.AccessToken );

            if( sdus.ContentsType != "" )
                wc.Headers.Add( "Content-Type", sdus.ContentsType );
            wc.Encoding = System.Text.Encoding.UTF8;
            
            wc.UploadStringCompleted += new UploadStringCompletedEventHandler( uploadStringCompleted );
            // Message is the request body here; sdus.Data is not sent.
            wc.UploadStringAsync( new Uri( sdus.RequestStatus.AccessPath ), sdus.Method, Message, sdus.RequestStatus );
        }

        //----------------------------------------------------
        public void uploadDataCompleted( object sender , UploadDataCompletedEventArgs e ){
            ( (WebClient)sender ).Dispose();

            // All three completion handlers follow one pattern: fill exactly one of Cancel,
            // ErrorMessage or the JSON result, then call Event.Set. Every branch must set the
            // Event, or the worker's wait loop never ends.
            SDRequestStatus sdrs = (SDRequestStatus)e.UserState;
            if( e.Cancelled ) {
                sdrs.Percent = 0;
                sdrs.Cancel = true;
                sdrs.Event.Set();
            }
            else if( e.Error != null ) {
                sdrs.Percent = 0;
                sdrs.ErrorMessage = e.Error.Message;
                sdrs.Event.Set();
            }
            else {
                // A successful finish forces the status to 100% even if the last progress event
                // reported less.
                sdrs.Percent = PrBar.Maximum;

                MemoryStream ms = new MemoryStream( e.Result );
                // The target type of the parse comes from the JsonResult the caller built, and the
                // caller later casts JsonObj to that type.
                SDLib.deserializeJsonData( ms, sdrs.JsonResult );
                sdrs.Event.Set();
            }
        }

        //----------------------------------------------------
        public void uploadStringCompleted( object sender , UploadStringCompletedEventArgs e ){
                ( (WebClient)sender ).Dispose();

                // Same flow as uploadDataCompleted, but the text response is turned back into
                // UTF-8 bytes for the shared JSON deserializer.
                SDRequestStatus sdrs = (SDRequestStatus)e.UserState;
                if( e.Cancelled ) {
                    sdrs.Percent = 0;
                    sdrs.Cancel = true;
                    sdrs.Event.Set();
                }
                else if( e.Error != null ) {
                    sdrs.Percent = 0;
                    sdrs.ErrorMessage = e.Error.Message;
                    sdrs.Event.Set();
                }
                else {
                    sdrs.Percent = PrBar.Maximum;

                    MemoryStream ms = new MemoryStream( Encoding.UTF8.GetBytes( e.Result ) );
                    SDLib.deserializeJsonData( ms, sdrs.JsonResult );
                    sdrs.Event.Set();
                }
        }

        //----------------------------------------------------
        private void downloadRequestASync( SDRequestStatus sdrs ) {

            // Sends an authorized GET to sdrs.AccessPath; downloadDataCompleted parses the
            // response body as JSON.
            WebClient wc = new WebClient();
            wc.Headers.Add("Authorization", "Bearer " + _session.AccessToken );

            wc.Encoding = System.Text.Encoding.UTF8;
            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler( downloadProgressChanged );
            wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler( downloadDataCompleted );
            Uri uri = new Uri(sdrs.AccessPath);
            wc.DownloadDataAsync( uri, sdrs );

        }
        //----------------------------------------------------
        public void downloadProgressChanged( object sender, DownloadProgressChangedEventArgs e )
        {
         
            // Same clamping and cancel handling as uploadProgressChanged, applied to downloads.
            SDRequestStatus sdrs = (SDRequestStatus)e.UserState;

            if( ( PrBar.Minimum <= e.ProgressPercentage ) && ( e.ProgressPercentage <= PrBar.Maximum ) )
                sdrs.Percent = e.ProgressPercentage;

            
            if( _cancel ) {
                sdrs.Percent = 0;
                ((WebClient)sender).CancelAsync();
            }
        }
        
        //----------------------------------------------------
        public void downloadDataCompleted( object sender, DownloadDataCompletedEventArgs e ) {

            ( (WebClient)sender ).Dispose();

            // Same cancel, error and success branches as the upload handlers, and each one sets
            // the Event.
            SDRequestStatus sdrs = (SDRequestStatus)e.UserState;
            if( e.Cancelled ) {
                    sdrs.Percent = 0;
                    sdrs.Cancel = true;
                    sdrs.Event.Set();
                }
            else if( e.Error != null ) {
                    sdrs.Percent = 0;
                    sdrs.ErrorMessage = e.Error.Message;
                    sdrs.Event.Set();
                }
            else {
                    sdrs.Percent = PrBar.Maximum;
                    
                    MemoryStream ms = new MemoryStream( e.Result );
                    SDLib.deserializeJsonData( ms, sdrs.JsonResult );

                    sdrs.Event.Set();
                }
            
        }

        private void BtnCancel_Click( object sender, EventArgs e ) {
            // Sets only the flag. Nothing stops until the next progress event of a running
            // request; a click between requests cancels the next request at its first progress
            // event.
            _cancel = true;
        }

        /// <summary>
        /// Sign-in runs synchronously before the form appears. On failure the result becomes
        /// CANCEL_SIGNIN and the form closes, and the Shown handler checks _session again so no
        /// upload starts.
        /// </summary>
        private void SDUploader_Load( object sender, EventArgs e ) {
            
            LblText.Text = "";
            _session = SDLib.SignIn();
            if( _session == null ) {
                _result = SDLib.CANCEL_SIGNIN;
                Close();
            }
        }

        /// <summary>
        /// Clears any earlier cancel request before starting the worker. RunWorkerAsync throws if
        /// the worker is already busy, and this is called only from Shown.
        /// </summary>
        private void upload() {
            LblText.Text = "アップロードの準備中です...";
            BtnCancel.Enabled = true;
            PrBar.Enabled = true;
            _cancel = false;
            UploadWorker.RunWorkerAsync();
        }

        private void SDUploader_Shown( object sender, EventArgs e ) {
            if( _session != null ) {
                upload();
            }
        }

        /// <summary>
        /// Lists the items in the drive root. On cancel or failure it shows a message, sets _result
        /// and returns null, so the caller only needs to check for null.
        /// </summary>
        private SDFolders GetSkyDriveFolders( object sender ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string lblMessage = "OneDriveを展開中です...";
            string putPath = "me/drive/root/children";

            string url = requestUrl + putPath;

            JsonResult jsonResult = new JsonResult( 0, null );

            SDRequestStatus rs = new SDRequestStatus( url, jsonResult, "OneDriveを展開中です..." );
            // The first report shows the step's message before any network progress exists.
            bgWorker.ReportProgress( rs.Percent, lblMessage );

            downloadRequestASync( rs );

            // Blocks this worker thread, waking every 100 ms to forward Percent and the message.
            // The loop ends only when a completion handler sets the Event.
            while( !rs.Event.WaitOne( 100 ) ) {
                bgWorker.ReportProgress( rs.Percent, rs.LblMessage );
            }

            if( rs.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }

            // A failure whose message text contains the status code 404 is treated as a missing
            // drive. It is tested before the general error check so that it gets its own message.
            if( rs.ErrorMessage.Contains( "404" ) ){
                string strMessage = "OneDriveフォルダーが見つかりません。"
                                         + "一度OneDriveデスクトップアプリやWebブラウザからOneDriveにログインしてください。";
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_GETSKYDRIVEFOLDERS;
                return null;
            }
            
                
            if( rs.ErrorMessage != "" ) {
                string strMessage = string.Format( "OneDriveへのアクセスに失敗しました。\n{0}", rs.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_GETSKYDRIVEFOLDERS;
                return null;
            }

            // A reply with no error but nothing parsed is still treated as a failure.
            if( rs.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( "OneDriveへのアクセスに失敗しました。" );
                _result = SDLib.ERROR_GETSKYDRIVEFOLDERS;
                return null;
            }

            // The cast relies on JsonResult kind 0 producing an SDFolders.
            SDFolders sdFolders = (SDFolders)rs.JsonResult.JsonObj;
            bgWorker.ReportProgress( rs.Percent, rs.LblMessage ); 

            return sdFolders;
        }

        /// <summary>
        /// Creates the backup folder by POSTing a name and an empty folder facet to the root's
        /// children, and returns the created item. Its id is then used for listing the folder and
        /// for the upload session.
        /// </summary>
        private SDData_Base MakeFgwFolder( object sender ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string postPath = "me/drive/root/children";
            string postUrl = requestUrl + postPath;

            JsonResult jsonResult = new JsonResult( 3, null );
            // This folder name must match the string SearchFgwFolder looks for, or every run would
            // create another folder.
            string postData = "{\"name\": \"" + "筆ぐるめバックアップ" + "\", \"folder\": { }}";
            byte[] byteArray = Encoding.UTF8.GetBytes( postData );

            SDUploadStatus us = new SDUploadStatus(
                new SDRequestStatus( postUrl, jsonResult, "「筆ぐるめバックアップ」フォルダーを作成中です..." ),
                "POST", "application/json", byteArray );
            this.uploadRequestASync( us );
            while( !us.RequestStatus.Event.WaitOne( 100 ) ) {
                bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            }

            if( us.RequestStatus.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }

            if( us.RequestStatus.ErrorMessage != "" ) {
                string strMessage = string.Format( "「筆ぐるめバックアップ」フォルダーの作成に失敗しました。\n{0}", us.RequestStatus.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_MAKEFGWFOLDER;
                return null;                    
            }
            
            if( us.RequestStatus.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( "「筆ぐるめバックアップ」フォルダーの作成に失敗しました。" );
                _result = SDLib.ERROR_MAKEFGWFOLDER;
                return null;
            }

            bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            return (SDData_Base)us.RequestStatus.JsonResult.JsonObj;
        }

        /// <summary>
        /// PUTs a JSON body with the new name to the item path given by fileId. The token goes into
        /// the query string through pathAppend, on top of the bearer header that uploadRequestASync
        /// adds. objName appears only in error messages.
        /// </summary>
        private SDData_File RenameUploadedFile( object sender , string fileId, string objName, string fileName ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string postPath = fileId;
            string postUrl = SDLib.pathAppend( requestUrl + postPath, "access_token", _session.AccessToken );

            // Kind 4 must deserialize to SDData_File for the cast at the end.
            JsonResult jsonResult = new JsonResult( 4, null );
            string postData = "{name: \"" + fileName + "\"}";
            byte[] byteArray = Encoding.UTF8.GetBytes( postData );

            SDUploadStatus us =
                    new SDUploadStatus(
                    new SDRequestStatus(
                        postUrl,
                        jsonResult,
                        string.Format( "{0}の設定を変更しています...", fileName ) ),
                    "PUT", "application/json", byteArray);
            this.uploadRequestASync( us);
  
            while( !us.RequestStatus.Event.WaitOne( 100 ) ) {
                bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            }

            if( us.RequestStatus.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }
            
            if( us.RequestStatus.ErrorMessage != "" ) {
                string strMessage = string.Format( "{0}の設定変更に失敗しました。\n{1}", objName, us.RequestStatus.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_RENAMEUPLOADEDFILE;
                return null;                    
            }

            if( us.RequestStatus.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( string.Format( "{0}の設定変更に失敗しました。", objName ) );
                _result = SDLib.ERROR_RENAMEUPLOADEDFILE;
                return null;
            }

            bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            return (SDData_File)us.RequestStatus.JsonResult.JsonObj;
        }

        private SDFiles GetFgwFiles( object sender, SDData_Base fgwFolder ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string folderId = fgwFolder.id;
            // Drops one trailing "/": "abc/" becomes "abc", while "abc" stays as it is.
            int iLen = folderId.Length;
            //IDの末尾に"/"が付いてしまうことがあるので取る。
            string _folderId = (folderId[iLen-1] == '/') ? folderId.Substring(0,iLen-1) : folderId;

            string postPath = "me/drive/items/" + _folderId + "/children";
            string postUrl = requestUrl + postPath;

            // Kind 1 must deserialize to SDFiles for the cast at the end.
            JsonResult jsonResult = new JsonResult( 1, null );
            SDRequestStatus rs = new SDRequestStatus( postUrl, jsonResult, "「筆ぐるめバックアップ」フォルダーを展開中です..." );
            
            this.downloadRequestASync( rs );
            while( !rs.Event.WaitOne( 100 ) ) {
                bgWorker.ReportProgress( rs.Percent, rs.LblMessage );
            }

            if( rs.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }
            
            if( rs.ErrorMessage != "" ) {
                string strMessage = string.Format( "「筆ぐるめバックアップ」フォルダーの展開に失敗しました。\n{0}", rs.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_GETFGWFILES;
                return null;                    
            }

            if( rs.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( "「筆ぐるめバックアップ」フォルダーの展開に失敗しました。" );
                _result = SDLib.ERROR_GETFGWFILES;
                return null;
            }

            // Repeats the check above with the same result code.
            if( rs.JsonResult.JsonObj == null )
                {
                    _result = SDLib.ERROR_GETFGWFILES;
                    return null;
                }

            bgWorker.ReportProgress( rs.Percent, rs.LblMessage );
            return (SDFiles)rs.JsonResult.JsonObj;
        }

        /// <summary>
        /// Asks for an upload session, addressed by path under the backup folder. The replace
        /// conflict behavior makes the service overwrite a same-named file, which matches the
        /// overwrite prompt in DoWork. The returned object carries uploadUrl.
        /// </summary>
        private SDResponseURL ResponseUploadUrl( object sender, string uploadLocation, string uploadFile, string filename ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string logName = Path.GetFileName( uploadFile );
            // The session is addressed relative to the backup folder, as parent id (without the
            // trailing "/" it may come with) followed by ":/name:".
            string postUrl = requestUrl + "me/drive/items/" + uploadLocation.TrimEnd( '/' ) + ":/" + logName + ":/createUploadSession";
            string msg = String.Format( "{0}をアップロードしています...", Path.GetFileName( uploadFile ) );
            JsonResult jsonResult = new JsonResult( 5, null );
            // logName is inserted into the JSON text as it is.
            string postData =
                "{\"item\": {\"@microsoft.graph.conflictBehavior\": \"replace\"," +
                    "    \"name\": \"" + logName + "\" } }";
            byte[] byteArray = Encoding.Default.GetBytes( postData );
                            
            // getURL sends postData as a string body, encoded with the UTF-8 encoding it sets;
            // this object supplies the URL, method and content type.
            SDUploadStatus us = new SDUploadStatus(
                new SDRequestStatus( postUrl, jsonResult, msg ),
                "POST", "application/json", byteArray);
            //認証必要
            getURL( us, postData );
            // Waits on the session request in the same 100 ms polling loop as the other steps.
            while( !us.RequestStatus.Event.WaitOne( 100 ) ) {
                bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            }

            if( us.RequestStatus.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }
            
            if( us.RequestStatus.ErrorMessage != "" ) {
                string strMessage = string.Format( "アップロードURLの取得に失敗しました。\n{0}", us.RequestStatus.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;                    
            }

            if( us.RequestStatus.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( "アップロードURLの取得に失敗しました。" );
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;
            }

            if( us.RequestStatus.JsonResult.JsonObj == null )
            {
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;
            }


            bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage);
            return (SDResponseURL)us.RequestStatus.JsonResult.JsonObj;
        }
        
        /// <summary>
        /// Sends the whole file in a single PUT to uploadLocation, which is the session URL itself.
        /// bAuth false leaves off the bearer header, and Content-Range covers bytes 0 to n-1 of n.
        /// </summary>
        private SDUpload UploadFgwFile( object sender, string uploadLocation,  string uploadFile, byte[] bfile ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;

            string logName = Path.GetFileName( uploadFile );
            string postUrl = requestUrl + "me/drive/items/" + uploadLocation + ":/" + logName + ":/createUploadSession";

            string msg = String.Format( "{0}をアップロードしています...", Path.GetFileName( uploadFile ) );
            // Kind 2 must deserialize to SDUpload for the cast at the end.
            JsonResult jsonResult = new JsonResult( 2, null );

            SDUploadStatus us =
                new SDUploadStatus(
                    new SDRequestStatus( uploadLocation,
                                         jsonResult,
                                         msg ),
                    "PUT", "application/json",bfile );

            uploadRequestASync( us , false);
            while( !us.RequestStatus.Event.WaitOne( 100 ) )
                bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );

            if( us.RequestStatus.Cancel ) {
                SDLib.InfoMessage( "処理がキャンセルされました。" );
                _result = SDLib.CANCEL_FORM;
                return null;
            }
            
            if( us.RequestStatus.ErrorMessage != "" ) {
                string strMessage = string.Format( "ファイルのアップロードに失敗しました。\n{0}", us.RequestStatus.ErrorMessage );
                SDLib.ErrorMessage( strMessage );
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;                    
            }

             
            if( us.RequestStatus.JsonResult.JsonObj == null ) {
                SDLib.ErrorMessage( "ファイルのアップロードに失敗しました。" );
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;
            }

            if( us.RequestStatus.JsonResult.JsonObj == null )
            {
                _result = SDLib.ERROR_UPLOADFGWFILE;
                return null;
            }

            bgWorker.ReportProgress( us.RequestStatus.Percent, us.RequestStatus.LblMessage );
            return (SDUpload)us.RequestStatus.JsonResult.JsonObj;
        }

        /// <summary>
        /// Sends a synchronous DELETE with an empty body and no auth header. Any exception it
        /// throws ends the worker, so RunWorkerCompleted reports it and sets the result to
        /// ERROR_UPLOADFGWFILE.
        /// </summary>
        private void deleteUploadUrl( string deleteUrl ) {
            //http DELETE
            string strReturn = null;
        
            WebClient wc = new WebClient();
            wc.Encoding = Encoding.UTF8;
            strReturn = wc.UploadString( new Uri( deleteUrl ), "DELETE", "" );
        }

        /// <summary>
        /// Returns the first root item with exactly this name that has a folder facet, so a file
        /// with the same name is skipped. Returns null if there is none.
        /// </summary>
        private SDData_Base SearchFgwFolder( SDFolders sdFolders ) {
            SDData_Base sdFolder = null;

            for( int i = 0; i < sdFolders.value.Count; ++i ) {
                if( sdFolders.value[i].name == "筆ぐるめバックアップ" && sdFolders.value[i].folder != null ) {
                    sdFolder = sdFolders.value[i];
                    break;
                }
            }

            return sdFolder;
        }

        /// <summary>
        /// Compares names exactly and case-sensitively against the backup folder's children.
        /// </summary>
        private bool HasSameFile( SDFiles sdFiles, string fileName ) {
            bool fExist = false;

            for( int i = 0; i < sdFiles.value.Count; ++i ) {
                if( sdFiles.value[i].name == fileName ) {
                    fExist = true;
                    break;
                }
            }

            return fExist;
        }

        /// <summary>
        /// Runs on the worker thread, and the SDLib message boxes are shown from here. e.Result
        /// stays false unless the last step succeeds.
        /// </summary>
        private void UploadWorker_DoWork( object sender, DoWorkEventArgs e ) {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            bgWorker.ReportProgress( 0, "アップロードの準備中です..." );
            e.Result = false;
            
            // Reads the whole file into memory at once, with its length narrowed to int.
            FileStream fs =  new FileStream( _uploadFile, FileMode.Open, FileAccess.Read );
            int iLen = (int)fs.Length;
            byte[] bfile = new byte[iLen];
            fs.Read( bfile, 0, iLen );
            fs.Dispose();

            string strUploadFile;
            string strB64 = "";
            // In text mode the limit applies to the Base64 length, about 4/3 of the byte count:
            // 3,000 bytes become 4,000 characters. In raw mode the byte count is compared with the
            // same limit.
            if( _uploadText ) {
                strB64 = Convert.ToBase64String( bfile, 0, iLen );
                if( strB64.Length > SDLib.MAX_BASE64_SIZE ) {
                    SDLib.InfoMessage( "一度に送信するファイルサイズが大きいです。ファイルを減らすなどして対応して下さい。" );
                    _result = SDLib.ERROR_BASE64SIZEMAX;
                    return;
                }
                // "C:\dir\data.abc" becomes "data.txt". In raw mode the full path is kept and
                // Path.GetFileName strips it later.
                strUploadFile = Path.GetFileNameWithoutExtension( _uploadFile ) + ".txt";
            }
            else {
                if( iLen > SDLib.MAX_BASE64_SIZE ) {
                    SDLib.InfoMessage( "一度に送信するファイルサイズが大きいです。ファイルを減らすなどして対応して下さい。" );
                    _result = SDLib.ERROR_BASE64SIZEMAX;
                    return;
                }
                strUploadFile = _uploadFile;
            }


            // Each step reports its own failure and sets _result, so a null result here only needs
            // a return.
            SDFolders sdFolders = GetSkyDriveFolders( sender );
            if( sdFolders == null )
                return;

            SDData_Base sdFolder = SearchFgwFolder( sdFolders );
            if( sdFolder == null ) {
                DialogResult ret = SDLib.ConfirmMessage(
                        "「筆ぐるめバックアップ」フォルダーがOneDriveに見つかりませんでした。\n" +
                        "フォルダーを作成してもよろしいですか？");
                // Declining here leaves _result at CANCEL_FORM.
                if( ret == DialogResult.No ) {
                    SDLib.InfoMessage( "アップロードをキャンセルしました。" );
                    return;
                }
                else {
                    sdFolder = MakeFgwFolder( sender );
                    if( sdFolder == null ) {
                        return;
                    }
                }
            }

            SDFiles sdFiles = GetFgwFiles( sender, sdFolder );
            if( sdFiles == null )
                return;

            // The prompt is the only guard against overwriting, because the upload session itself
            // is requested with replace.
            if( HasSameFile( sdFiles, Path.GetFileName( strUploadFile ) ) ) {
                DialogResult ret = SDLib.ConfirmMessage(
                    "同名のファイルが「筆ぐるめバックアップ」フォルダーにあります。\n" +
                    "上書きしてもよろしいですか？");
                if( ret == DialogResult.No ) {
                    SDLib.InfoMessage( "アップロードをキャンセルしました。" );
                    return;
                }
            }

            SDUpload sdUpload;
            SDResponseURL sdrURL;
            // The two branches differ only in payload: the UTF-8 bytes of the Base64 text, or the
            // raw file bytes.
            if( _uploadText ) {
                sdrURL = ResponseUploadUrl( sender, sdFolder.id, strUploadFile, Path.GetFileName( strUploadFile ) );
                if( sdrURL == null )
                    return;
                sdUpload = UploadFgwFile( sender, sdrURL.uploadUrl, strUploadFile, Encoding.UTF8.GetBytes( strB64 ) );
                // The session URL is deleted whether or not the upload returned a result.
                deleteUploadUrl(sdrURL.uploadUrl);
            }
            else {
                sdrURL = ResponseUploadUrl( sender, sdFolder.id, strUploadFile, Path.GetFileName( strUploadFile ) );
                if( sdrURL == null )
                    return;
                sdUpload = UploadFgwFile( sender, sdrURL.uploadUrl, strUploadFile, bfile );
                deleteUploadUrl(sdrURL.uploadUrl);
            }


            // A null here means UploadFgwFile has already shown a message and set _result.
            if( sdUpload == null )
                return;
            _result = SDLib.SUCCESS;
            e.Result = true;
            SDLib.InfoMessage( "ファイルのアップロードが完了しました。" );
        }

        /// <summary>
        /// Runs on the UI thread and clamps the value into the bar's range, so a report of 150
        /// shows as 100.
        /// </summary>
        private void UploadWorker_ProgressChanged( object sender, ProgressChangedEventArgs e ) {
            if( e.ProgressPercentage < PrBar.Minimum ) {
                PrBar.Value = PrBar.Minimum;
            }
            else if( PrBar.Maximum < e.ProgressPercentage ) {
                PrBar.Value = PrBar.Maximum;
            }
            else {
            
            
            PrBar.Value = e.ProgressPercentage;
            }
            
            string lblText = "";
            // Normal output looks like "message 42%"; while cancelling only the message is shown.
            if( !_cancel )
                lblText = string.Format( "{0} {1}%", (string)e.UserState, PrBar.Value);
            else
                lblText = (string)e.UserState;

            LblText.Text = lblText;
        }

        /// <summary>
        /// Closes on every outcome; the caller reads Result afterwards. An exception from the
        /// worker is shown and ends as an upload failure.
        /// </summary>
        private void UploadWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e ) {
            if( e.Error != null ) {
                SDLib.ErrorMessage( e.Error.Message );
                _result = SDLib.ERROR_UPLOADFGWFILE;
            }
            Close();
        }
    }

    partial class SDUploader {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container before the base form.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// UploadWorker reports progress but does not support cancellation; cancelling goes through
        /// _cancel and WebClient.CancelAsync instead.
        /// </summary>
        private void InitializeComponent() {
            this.BtnCancel = new System.Windows.Forms.Button();
            this.PrBar = new System.Windows.Forms.ProgressBar();
            this.LblText = new System.Windows.Forms.Label();
            this.UploadWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point( 358, 76 );
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size( 75, 23 );
            this.BtnCancel.TabIndex = 4;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler( this.BtnCancel_Click );
            // 
            // PrBar
            // 
            this.PrBar.Location = new System.Drawing.Point( 12, 47 );
            this.PrBar.MarqueeAnimationSpeed = 10;
            this.PrBar.Name = "PrBar";
            this.PrBar.Size = new System.Drawing.Size( 421, 23 );
            this.PrBar.TabIndex = 5;
            // 
            // LblText
            // 
            this.LblText.AutoSize = true;
            this.LblText.Location = new System.Drawing.Point( 12, 23 );
            this.LblText.Name = "LblText";
            this.LblText.Size = new System.Drawing.Size( 35, 12 );
            this.LblText.TabIndex = 6;
            this.LblText.Text = "label1";
            // 
            // UploadWorker
            // 
            this.UploadWorker.WorkerReportsProgress = true;
            this.UploadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler( this.UploadWorker_DoWork );
            this.UploadWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler( this.UploadWorker_ProgressChanged );
            this.UploadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler( this.UploadWorker_RunWorkerCompleted );
            // 
            // SDUploader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96 , 96 );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size( 445, 111 );
            this.Controls.Add( this.LblText );
            this.Controls.Add( this.PrBar );
            this.Controls.Add( this.BtnCancel );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SDUploader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "筆ぐるめ";
            this.Load += new System.EventHandler( this.SDUploader_Load );
            this.Shown += new System.EventHandler( this.SDUploader_Shown );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        /// <summary>
        /// Base for the relative drive paths such as "me/drive/root/children". They are joined by
        /// plain concatenation, so the value must end with "/".
        /// </summary>
        private static string requestUrl => SDSettings.RequestUrl;
        #endregion

        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.ProgressBar PrBar;
        private System.Windows.Forms.Label LblText;
        private System.ComponentModel.BackgroundWorker UploadWorker;
    }
}
