using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using MM7ClientDemo.Controls;
using Solsanex.MMS;
using Solsanex.MMS.MM7;

namespace MM7ClientDemo
{
    /// <summary>
    /// Hosts the three panels and carries out their actions through an MM7Client made from the
    /// settings panel, writing each response or error to the log box.
    /// </summary>
    public class MainForm : Form
    {
        private MM7ClientControl mm7ClientControl;
        private VASPActionsControl vaspActionsControl;
        private MMSCActionsControl mmscActionsControl;
        private TextBox tbLog;

        public MainForm()
        {
            InitializeComponent();
            // The sample files are copied next to the program, under "files".
            vaspActionsControl.SetFilesPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files"));
            vaspActionsControl.SendMMSFile += SendMMSFile;
            vaspActionsControl.SendSimpleMMS += SendSimpleMMS;
            vaspActionsControl.SendSmilMMS += SendSmilMMS;
            mmscActionsControl.SendDeliveryReport += SendDeliveryReport;
            mmscActionsControl.SendReadReplyReport += SendReadReplyReport;
        }

        private void SendMMSFile(MMSFileArgs args)
        {
            // The file's decoded message is sent with only the recipient changed.
            Send("Send MMS file", client =>
            {
                MMSMessage message;
                using (var stream = File.OpenRead(args.FilePath))
                {
                    message = MMSMessage.Decode(stream);
                }
                // The recipient from the form replaces the To header read from the file.
                message.Header.To = args.Recipient;
                return client.Submit(message);
            });
        }

        private void SendSimpleMMS(SimpleMMSArgs args)
        {
            Send("Send simple MMS", client =>
            {
                var message = new MMSMessage();
                message.Header.To = args.Recipient;
                message.Header.Subject = args.Subject;
                message.Header.ContentType = MMSContentType.MultipartMixed;

                // The text goes as a UTF-8 part with no name.
                message.Parts.Add(new MMSPart(MMSContentType.Text, null, Encoding.UTF8.GetBytes(args.MessageText)));

                var image = new MMSPart(MMSContentType.CreateFromFile(args.ImageFilePath), null, File.ReadAllBytes(args.ImageFilePath));
                // The image part is named after its file.
                image.ContentType.Name = Path.GetFileName(args.ImageFilePath);
                message.Parts.Add(image);

                return client.Submit(message);
            });
        }

        private void SendSmilMMS(SmilMMSArgs args)
        {
            Send("Send SMIL MMS", client =>
            {
                var req = client.CreateSubmitRequest();
                req.Recipients.To.Add(args.Recipient);
                req.Subject = args.Subject;
                // Submit(smilFilePath, ...) names the SMIL part "smil.smil".
                req.ContentHref = "smil.smil";
                return client.Submit(args.SmilFilePath, req);
            });
        }

        private void SendDeliveryReport(DeliveryReportArgs args)
        {
            Send("Send delivery report", client =>
            {
                var req = client.CreateDeliveryReport();
                req.Sender = new Address(args.SenderAddress);
                req.Recipient = new Address(AddressTypes.Number, args.Recipient);
                return client.SendDeliveryReport(req);
            });
        }

        private void SendReadReplyReport(ReadReplyReportArgs args)
        {
            Send("Send read-reply report", client =>
            {
                var req = client.CreateReadReplyReport();
                req.Sender = new Address(args.SenderAddress);
                req.Recipient = new Address(AddressTypes.Number, args.Recipient);
                return client.SendReadReplyReport(req);
            });
        }

        private MM7Client CreateClient()
        {
            // The settings panel itself supplies the settings.
            IClientSettings settings = mm7ClientControl;
            var client = new MM7Client(settings.Url);
            client.AuthId = settings.AuthID;
            client.AuthSecret = settings.AuthPassword;
            client.VASPID = settings.VASPID;
            client.VASID = settings.VASID;
            client.SenderAddress = settings.SenderAddress;
            client.ServiceCode = settings.ServiceCode;
            // A proxy is used only when a URL is given.
            if (!string.IsNullOrEmpty(settings.ProxyUrl))
                client.Proxy = new WebProxy(settings.ProxyUrl);
            return client;
        }

        /// <summary>
        /// Runs one send with a fresh client; the result comes back on the form's thread.
        /// </summary>
        private async void Send<T>(string action, Func<MM7Client, Task<T>> send) where T : GenericResponse
        {
            Log(action + "...");
            try
            {
                // Every action gets a new client, disposed once its response arrives.
                using (var client = CreateClient())
                {
                    // The await resumes on the form's thread, so Log can touch the text box.
                    T response = await send(client);
                    Log(action + ": " + response.Status.StatusCode + " " + response.Status.StatusText
                        + (response is SubmitResponse submit ? ", MessageID " + submit.MessageID : ""));
                }
            }
            catch (Exception ex)
            {
                // Errors end here and are not rethrown; being async void, nothing else would
                // observe them.
                Log(action + " failed: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        private void Log(string line)
        {
            // Each line gets the time of day.
            tbLog.AppendText(DateTime.Now.ToString("HH:mm:ss") + " " + line + Environment.NewLine);
        }

        /// <summary>
        /// Controls are created and docked, then added in the order that fixes the layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.mm7ClientControl = new MM7ClientControl();
            this.vaspActionsControl = new VASPActionsControl();
            this.mmscActionsControl = new MMSCActionsControl();
            this.tbLog = new TextBox();
            this.SuspendLayout();
            // 
            // mm7ClientControl
            // 
            this.mm7ClientControl.Dock = DockStyle.Top;
            this.mm7ClientControl.Name = "mm7ClientControl";
            this.mm7ClientControl.TabIndex = 0;
            // 
            // mmscActionsControl
            // 
            this.mmscActionsControl.Dock = DockStyle.Fill;
            this.mmscActionsControl.Name = "mmscActionsControl";
            this.mmscActionsControl.TabIndex = 1;
            // 
            // vaspActionsControl
            // 
            this.vaspActionsControl.Dock = DockStyle.Right;
            this.vaspActionsControl.Name = "vaspActionsControl";
            this.vaspActionsControl.TabIndex = 2;
            // 
            // tbLog
            // 
            this.tbLog.Dock = DockStyle.Bottom;
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = ScrollBars.Vertical;
            this.tbLog.Size = new Size(818, 200);
            this.tbLog.TabIndex = 3;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(818, 600);
            // Docked from the last added: the log along the bottom, the VASP tabs on the right,
            // the settings at the top left, and the MMSC panel in what is left.
            this.Controls.Add(this.mmscActionsControl);
            this.Controls.Add(this.mm7ClientControl);
            this.Controls.Add(this.vaspActionsControl);
            this.Controls.Add(this.tbLog);
            this.Name = "MainForm";
            this.Text = "MM7 Client Demo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
