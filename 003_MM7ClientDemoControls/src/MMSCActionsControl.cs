/*
 * Turns button clicks into events that carry the sender and recipient typed into two text boxes.
 * Each click builds a new argument object from the trimmed box text. The Delivery and Read-Reply
 * buttons raise their own events. If nothing has subscribed, a click does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MM7ClientDemo.Controls
{
    public class MMSCActionsControl : UserControl
    {
        private IContainer components;
        private Button bSendReadReplyReport;
        private Button bSendDeliveryReport;
        private Label label1;
        private TextBox tbSenderAddress;
        private TextBox tbRecipient;
        private Label label2;

        public MMSCActionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised on the UI thread from the button click handlers below.
        /// </summary>
        public event Action<DeliveryReportArgs> SendDeliveryReport;
        public event Action<ReadReplyReportArgs> SendReadReplyReport;

        /// <summary>
        /// Trimming turns " 5555 " into "5555". An empty box yields an empty string, not null.
        /// </summary>
        private void bSendDeliveryReport_Click(object sender, EventArgs e)
        {
            SendDeliveryReport?.Invoke(new DeliveryReportArgs
            {
                SenderAddress = tbSenderAddress.Text.Trim(),
                Recipient = tbRecipient.Text.Trim(),
            });
        }

        private void bSendReadReplyReport_Click(object sender, EventArgs e)
        {
            SendReadReplyReport?.Invoke(new ReadReplyReportArgs
            {
                SenderAddress = tbSenderAddress.Text.Trim(),
                Recipient = tbRecipient.Text.Trim(),
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches the click handlers that raise the two events.
        /// </summary>
        private void InitializeComponent()
        {
            this.bSendReadReplyReport = new Button();
            this.bSendDeliveryReport = new Button();
            this.label1 = new Label();
            this.tbSenderAddress = new TextBox();
            this.tbRecipient = new TextBox();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // bSendReadReplyReport
            // 
            this.bSendReadReplyReport.Location = new Point(172, 70);
            this.bSendReadReplyReport.Name = "bSendReadReplyReport";
            this.bSendReadReplyReport.Size = new Size(132, 23);
            this.bSendReadReplyReport.TabIndex = 51;
            this.bSendReadReplyReport.Text = "Send Read-Reply report";
            this.bSendReadReplyReport.UseVisualStyleBackColor = true;
            this.bSendReadReplyReport.Click += new EventHandler(this.bSendReadReplyReport_Click);
            // 
            // bSendDeliveryReport
            // 
            this.bSendDeliveryReport.Location = new Point(15, 70);
            this.bSendDeliveryReport.Name = "bSendDeliveryReport";
            this.bSendDeliveryReport.Size = new Size(132, 23);
            this.bSendDeliveryReport.TabIndex = 50;
            this.bSendDeliveryReport.Text = "Send Delivery report";
            this.bSendDeliveryReport.UseVisualStyleBackColor = true;
            this.bSendDeliveryReport.Click += new EventHandler(this.bSendDeliveryReport_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(85, 13);
            this.label1.TabIndex = 52;
            this.label1.Text = "Sender Address:";
            // 
            // tbSenderAddress
            // 
            this.tbSenderAddress.Location = new Point(106, 12);
            this.tbSenderAddress.Name = "tbSenderAddress";
            this.tbSenderAddress.Size = new Size(100, 20);
            this.tbSenderAddress.TabIndex = 53;
            this.tbSenderAddress.Text = "5555";
            // 
            // tbRecipient
            // 
            this.tbRecipient.Location = new Point(106, 35);
            this.tbRecipient.Name = "tbRecipient";
            this.tbRecipient.Size = new Size(100, 20);
            this.tbRecipient.TabIndex = 55;
            this.tbRecipient.Text = "79171234567";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 38);
            this.label2.Name = "label2";
            this.label2.Size = new Size(55, 13);
            this.label2.TabIndex = 54;
            this.label2.Text = "Recipient:";
            // 
            // MMSCActionsControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tbRecipient);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbSenderAddress);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bSendReadReplyReport);
            this.Controls.Add(this.bSendDeliveryReport);
            this.Name = "MMSCActionsControl";
            this.Size = new Size(435, 219);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
