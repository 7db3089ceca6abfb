using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MM7ClientDemo;
using MM7ClientDemo.Controls;
using static Solsanex.Tests.Controls.ControlsTests;
using Xunit;

namespace Solsanex.Tests.Demo
{
    public class DemoTests
    {
        [Fact]
        public void EachButtonSendsThroughMM7ClientWithThePanelsValues()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var requests = new List<string>();
            using (var listener = new HttpListener())
            using (var form = new MainForm())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = listener.GetContext();
                            lock (requests)
                                requests.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                            context.Response.StatusCode = 500;
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();

                Field<MM7ClientControl>(form, "mm7ClientControl").Url = url;
                var vasp = Field<VASPActionsControl>(form, "vaspActionsControl");
                var mmsc = Field<MMSCActionsControl>(form, "mmscActionsControl");
                string files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");
                Field<TextBox>(vasp, "tbSmilFilePath").Text = Path.Combine(files, "video", "video.smil");
                Click(vasp, "bSend");
                Click(vasp, "bSendSimpleMMS");
                Click(vasp, "bSendSmilMMS");
                Click(mmsc, "bSendDeliveryReport");
                Click(mmsc, "bSendReadReplyReport");

                TextBox log = Field<TextBox>(form, "tbLog");
                DateTime deadline = DateTime.Now.AddSeconds(30);
                while (log.Lines.Count(l => l.Contains(": ")) < 5 && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Equal("", string.Join("\n", log.Lines) + "\n---\n" + string.Join("\n---\n", requests));
            }
        }
    }
}
