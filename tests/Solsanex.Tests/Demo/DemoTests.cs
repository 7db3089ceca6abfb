using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MM7ClientDemo;
using MM7ClientDemo.Controls;
using Solsanex.MMS;
using Solsanex.Tests.MMS;
using Xunit;
using static Solsanex.Tests.Controls.ControlsTests;

namespace Solsanex.Tests.Demo
{
    // Mono's file dialogs share one static folder list: the forms are made one at a time.
    [Collection("WinForms")]
    public class DemoTests
    {
        // Each button sends through MM7Client with the panels' values, to an MM7Server on 127.0.0.1.
        // Every send stops at a hidden string before the request is written, each at its own point.
        [Fact]
        public void EachButtonSendsThroughMM7ClientUpToItsStop()
        {
            string url = MM7ServerTests.FreePrefix();
            var received = new List<string>();
            using (var server = new MM7Server(url, MM7ServerMode.MMSC) { AuthScheme = Solsanex.MMS.AuthenticationSchemes.Basic })
            using (var form = new MainForm())
            {
                server.Events.OnAuthentication = a => { lock (received) received.Add(a.UserName); return Task.FromResult("pw"); };
                server.Start();
                IClientSettings settings = Field<MM7ClientControl>(form, "mm7ClientControl");
                settings.Url = url;
                settings.AuthID = "demo";
                settings.AuthPassword = "pw";
                var vasp = Field<VASPActionsControl>(form, "vaspActionsControl");
                var mmsc = Field<MMSCActionsControl>(form, "mmscActionsControl");
                // The panel joins the SMIL sample's path with a backslash, which Mono keeps in the name.
                Field<TextBox>(vasp, "tbSmilFilePath").Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files", "video", "video.smil");
                Click(vasp, "bSend");
                Click(vasp, "bSendSimpleMMS");
                Click(vasp, "bSendSmilMMS");
                Click(mmsc, "bSendDeliveryReport");
                Click(mmsc, "bSendReadReplyReport");

                TextBox log = Field<TextBox>(form, "tbLog");
                DateTime deadline = DateTime.Now.AddSeconds(30);
                while (log.Lines.Count(l => l.Length > 0 && char.IsDigit(l[0]) && !l.EndsWith("...")) < 5 && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                string text = log.Text;
                // The .mms sample is decoded; the MIME composition keys its first header with a hidden culture name.
                Assert.Contains("Send MMS file failed: CultureNotFoundException: Culture name s27254", text);
                // The media types are looked up by hidden file extensions: the image's and the SMIL's text file's.
                Assert.Contains("Send simple MMS failed: ArgumentNullException", text);
                Assert.Contains("s20690.jpgs20784", text);
                Assert.Contains("Send SMIL MMS failed: ArgumentNullException", text);
                Assert.Contains("s20690.txts20784", text);
                Assert.Contains("Send delivery report failed: CultureNotFoundException", text);
                Assert.Contains("Send read-reply report failed: CultureNotFoundException", text);
                Assert.Empty(received);
            }
        }
    }
}
