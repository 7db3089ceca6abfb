using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MM7ClientDemo.Controls;
using Xunit;

namespace Solsanex.Tests.Controls
{
    // Mono's file dialogs share one static folder list: the forms are made one at a time.
    [Collection("WinForms")]
    public class ControlsTests
    {
        /// <summary>
        /// Reads a private instance field by name. A renamed designer field makes GetField return
        /// null, and this then throws NullReferenceException.
        /// </summary>
        internal static T Field<T>(Control owner, string name) where T : Control
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Calls the protected Button.OnClick directly, which raises Click without the control ever
        /// being shown.
        /// </summary>
        internal static void Click(Control owner, string button)
        {
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Field<Button>(owner, button), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void SettingsPanelReadsAndWritesEachSetting()
        {
            using (var panel = new MM7ClientControl())
            {
                IClientSettings settings = panel;
                // Each property gets its own name wrapped in spaces, e.g. Url gets " Url ", so a
                // swapped or trimming setter fails the round trip. Every property must be a string
                // for SetValue to succeed.
                foreach (PropertyInfo p in typeof(IClientSettings).GetProperties())
                    p.SetValue(settings, " " + p.Name + " ");
                foreach (PropertyInfo p in typeof(IClientSettings).GetProperties())
                    Assert.Equal(" " + p.Name + " ", p.GetValue(settings));
                // Url is stored in the text box itself, spaces included.
                Assert.Equal(" Url ", Field<TextBox>(panel, "tbUrl").Text);
            }
        }

        [Fact]
        public void VaspButtonsRaiseTheirEventsWithAbsolutePaths()
        {
            using (var panel = new VASPActionsControl())
            {
                // Relative paths are expected to come back resolved against the application base
                // directory.
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                MMSFileArgs file = null; SimpleMMSArgs simple = null; SmilMMSArgs smil = null;
                panel.SendMMSFile += a => file = a;
                panel.SendSimpleMMS += a => simple = a;
                panel.SendSmilMMS += a => smil = a;
                Field<TextBox>(panel, "tbTo").Text = " 111 ";
                Field<TextBox>(panel, "tbMMSFilePath").Text = "a.mms";
                Field<TextBox>(panel, "tbTo2").Text = " 222 ";
                Field<TextBox>(panel, "tbMMSSubject").Text = " Subject ";
                Field<TextBox>(panel, "tbMMSText").Text = " Text ";
                Field<TextBox>(panel, "tbMMSImage").Text = Path.Combine("img", "b.jpg");
                Field<TextBox>(panel, "tbSmilTo").Text = " 333 ";
                Field<TextBox>(panel, "tbSmilSubject").Text = " Smil ";
                // An absolute path is expected back unchanged.
                Field<TextBox>(panel, "tbSmilFilePath").Text = Path.Combine(folder, "c.smil");

                Click(panel, "bSend");
                Click(panel, "bSendSimpleMMS");
                Click(panel, "bSendSmilMMS");

                // Recipients are trimmed, while subject and text keep their spaces.
                Assert.Equal("111", file.Recipient);
                Assert.Equal(Path.Combine(folder, "a.mms"), file.FilePath);
                Assert.Equal("222", simple.Recipient);
                Assert.Equal(" Subject ", simple.Subject);
                Assert.Equal(" Text ", simple.MessageText);
                Assert.Equal(Path.Combine(folder, "img", "b.jpg"), simple.ImageFilePath);
                Assert.Equal("333", smil.Recipient);
                Assert.Equal(" Smil ", smil.Subject);
                Assert.Equal(Path.Combine(folder, "c.smil"), smil.SmilFilePath);
            }
        }

        [Fact]
        public void MmscButtonsRaiseTrimmedReports()
        {
            using (var panel = new MMSCActionsControl())
            {
                DeliveryReportArgs delivery = null; ReadReplyReportArgs readReply = null;
                panel.SendDeliveryReport += a => delivery = a;
                panel.SendReadReplyReport += a => readReply = a;

                Field<TextBox>(panel, "tbSenderAddress").Text = " 5555 ";
                Field<TextBox>(panel, "tbRecipient").Text = " 7917 ";
                Click(panel, "bSendDeliveryReport");
                // Whitespace-only and empty fields both come back as empty strings, not null.
                Field<TextBox>(panel, "tbSenderAddress").Text = "  ";
                Field<TextBox>(panel, "tbRecipient").Text = "";
                Click(panel, "bSendReadReplyReport");

                Assert.Equal("5555", delivery.SenderAddress);
                Assert.Equal("7917", delivery.Recipient);
                Assert.Equal("", readReply.SenderAddress);
                Assert.Equal("", readReply.Recipient);
            }
        }
    }
}
