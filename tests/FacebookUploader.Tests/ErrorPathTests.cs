/*
 * Drives the uploader through its failure paths with UploaderApp: a picture path that names no
 * file, a token the local service refuses, and a close attempt during an upload. Each test clicks
 * upload and then checks the message box, the log, or that the program is still running.
 */
using System.Windows.Forms;
using Xunit;

namespace FacebookUploader.Tests
{
    public class ErrorPathTests
    {
        [Fact]
        public void MissingPictureFileIsReported()
        {
            // UploaderApp only ever writes card.png, so this picture path names a file that does
            // not exist.
            using (var app = new UploaderApp(imageName: "missing.png"))
            {
                app.Click("uploadButton");
                Assert.Equal("ファイルがありません", app.AnswerBox());
                Assert.Contains("アップロードに失敗しました。[Card.png]", app.Log);
                Assert.True(app.Ui(() => app.Get<Button>("uploadButton").Enabled));
            }
        }

        [Fact]
        public void RefusedTokenIsACommunicationError()
        {
            using (var app = new UploaderApp(appToken: "EXPIRED"))
            {
                app.Click("uploadButton");
                Assert.Equal("通信でエラーが発生しました", app.AnswerBox());
                Assert.Contains("アップロードに失敗しました。[Card.png]", app.Log);
                Assert.False(app.Exited(500));
            }
        }

        [Fact]
        public void ClosingIsRefusedWhileUploading()
        {
            // A delay of 30 goes to the service's --delay option, and the close is tried only once
            // progress reaches 5, while the upload is still running.
            using (var app = new UploaderApp(delay: 30))
            {
                app.Click("uploadButton");
                UploaderApp.Until(() => app.Ui(() => app.Get<ProgressBar>("progressBar").Value) >= 5);
                app.Ui(() => app.Form.Close());
                Assert.False(app.Exited(500));
                Assert.True(app.Ui(() => app.Form.Visible));
            }
        }
    }
}
