/*
 * Covers the uploader's normal job end to end: the window's first state, a successful upload
 * checked against what the local service stored, the photo link it returns, and cancelling during
 * an upload. Each test runs the program's Main through UploaderApp and reads or sets controls on
 * the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Xunit;

namespace FacebookUploader.Tests
{
    public class JobTests
    {
        [Fact]
        public void WindowOpensWithPreviewLayoutAndPrivacyChoices()
        {
            using (var app = new UploaderApp())
            {
                app.Ui(() =>
                {
                    Assert.Equal(app.ImagePath, app.Get<PictureBox>("photoPreviewPixtureBox").ImageLocation);
                    Assert.Equal("Card", app.Get<TextBox>("layoutTextBox").Text);
                    var privacy = app.Get<ComboBox>("privacySettingComboBox");
                    Assert.Equal(new[] { "公開", "友達", "自分のみ" }, privacy.Items.Cast<object>().Select(i => i.ToString()));
                    Assert.Equal("公開", privacy.Text);
                    Assert.True(app.Get<Button>("uploadButton").Enabled);
                });
            }
        }

        [Fact]
        public void UploadSendsCommentPrivacyAndPictureThenCloses()
        {
            using (var app = new UploaderApp())
            {
                app.Ui(() =>
                {
                    app.Get<TextBox>("commentTextBox").Text = "あけましておめでとう";
                    // Index 2 is the third choice, 自分のみ, which the service stores as the SELF
                    // privacy value checked below.
                    app.Get<ComboBox>("privacySettingComboBox").SelectedIndex = 2;
                });
                app.Click("uploadButton");
                string log = null;
                int bar = 0;
                // The log and the bar are read while the success box is still open, because
                // answering it lets the program close its window and end.
                var message = app.AnswerBox(() => { log = app.Log; bar = app.Ui(() => app.Get<ProgressBar>("progressBar").Value); });

                Assert.StartsWith("アップロードに成功しました。", message);
                Assert.Contains("アップロード完了しました。[Card.png]", log);
                Assert.Equal(100, bar);
                Assert.True(app.Exited());
                // Single() fails unless the service stored exactly one photo folder for this run.
                var photo = Directory.GetDirectories(Path.Combine(app.Dir, "store")).Single();
                dynamic meta = new JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(photo, "photo.json")));
                Assert.Equal("あけましておめでとう", meta["name"]);
                // The privacy setting arrives as a JSON string, so it is compared as text and not
                // as an object.
                Assert.Equal("{\"value\":\"SELF\"}", meta["privacy"]);
                Assert.Equal("image/png", meta["content_type"]);
                Assert.Equal(File.ReadAllBytes(app.ImagePath), File.ReadAllBytes(Path.Combine(photo, "Card.png")));
            }
        }

        [Fact]
        public void BrowserBoxFetchesThePhotoLink()
        {
            using (var app = new UploaderApp())
            {
                app.Ui(() => app.Get<CheckBox>("browserDisplayCheckBox").Checked = true);
                app.Click("uploadButton");
                app.AnswerBox();
                Assert.True(app.Exited());

                // ImageLinkUrl is not public, so it is read by reflection from the form after the
                // program has ended.
                var link = (Uri)typeof(MainForm).GetProperty("ImageLinkUrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Form);
                // The link must serve back exactly the bytes of the uploaded picture.
                Assert.Equal(File.ReadAllBytes(app.ImagePath), new WebClient().DownloadData(link));
            }
        }

        [Fact]
        public void CancelDuringUploadRestoresControls()
        {
            using (var app = new UploaderApp(delay: 30))
            {
                app.Click("uploadButton");
                // With delay 30 the upload is still running when progress reaches 5, so the cancel
                // lands mid-upload.
                UploaderApp.Until(() => app.Ui(() => app.Get<ProgressBar>("progressBar").Value) >= 5);
                app.Click("cancelButton");
                UploaderApp.Until(() => app.Log.Contains("アップロードをキャンセルしました。"));
                app.Ui(() =>
                {
                    Assert.True(app.Get<Button>("uploadButton").Enabled);
                    Assert.True(app.Get<TextBox>("commentTextBox").Enabled);
                    Assert.Equal(0, app.Get<ProgressBar>("progressBar").Value);
                });
            }
        }
    }
}
