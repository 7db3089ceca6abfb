/*
 * Exposes MM7 client settings through IClientSettings by reading and writing the text of its text
 * boxes. No separate fields hold the values. Each getter returns whatever text the box currently
 * shows, untrimmed, and each setter overwrites that text. The constructor must run
 * InitializeComponent before any property is used, because every property dereferences a text box
 * it creates.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MM7ClientDemo.Controls
{
    public class MM7ClientControl : UserControl, IClientSettings
    {
        private IContainer components;
        private GroupBox gbMM7Client;
        private TextBox tbUrl;
        private Label label1;
        private TextBox tbAuthId;
        private Label label2;
        private TextBox tbAuthPw;
        private Label label3;
        private TextBox tbVASPID;
        private TextBox tbVASID;
        private Label label5;
        private Label label6;
        private TextBox tbSenderAddress;
        private Label label7;
        private TextBox tbProxy;
        private Label label8;
        private TextBox tbServiceCode;
        private Label label15;

        public MM7ClientControl()
        {
            InitializeComponent();
        }

        public string Url
        {
            get => tbUrl.Text;
            set => tbUrl.Text = value;
        }

        public string AuthID
        {
            get => tbAuthId.Text;
            set => tbAuthId.Text = value;
        }

        /// <summary>
        /// The box masks what is typed, but this property still gets and sets the plain text.
        /// </summary>
        public string AuthPassword
        {
            get => tbAuthPw.Text;
            set => tbAuthPw.Text = value;
        }

        public string VASPID
        {
            get => tbVASPID.Text;
            set => tbVASPID.Text = value;
        }

        public string VASID
        {
            get => tbVASID.Text;
            set => tbVASID.Text = value;
        }

        public string SenderAddress
        {
            get => tbSenderAddress.Text;
            set => tbSenderAddress.Text = value;
        }

        public string ServiceCode
        {
            get => tbServiceCode.Text;
            set => tbServiceCode.Text = value;
        }

        /// <summary>
        /// Starts empty because InitializeComponent gives the proxy box no initial text.
        /// </summary>
        public string ProxyUrl
        {
            get => tbProxy.Text;
            set => tbProxy.Text = value;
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
        /// Layout is suspended while the children are added and positioned, then resumed once at
        /// the end so no layout passes run in between. Several boxes receive initial text here,
        /// which the properties return until the user edits it.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbMM7Client = new GroupBox();
            this.tbUrl = new TextBox();
            this.label1 = new Label();
            this.tbAuthId = new TextBox();
            this.label2 = new Label();
            this.tbAuthPw = new TextBox();
            this.label3 = new Label();
            this.tbVASPID = new TextBox();
            this.tbVASID = new TextBox();
            this.label5 = new Label();
            this.label6 = new Label();
            this.tbSenderAddress = new TextBox();
            this.label7 = new Label();
            this.tbProxy = new TextBox();
            this.label8 = new Label();
            this.tbServiceCode = new TextBox();
            this.label15 = new Label();
            this.gbMM7Client.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbMM7Client
            // 
            this.gbMM7Client.Controls.Add(this.tbUrl);
            this.gbMM7Client.Controls.Add(this.label1);
            this.gbMM7Client.Controls.Add(this.tbAuthId);
            this.gbMM7Client.Controls.Add(this.label2);
            this.gbMM7Client.Controls.Add(this.tbAuthPw);
            this.gbMM7Client.Controls.Add(this.label3);
            this.gbMM7Client.Controls.Add(this.tbVASPID);
            this.gbMM7Client.Controls.Add(this.tbVASID);
            this.gbMM7Client.Controls.Add(this.label5);
            this.gbMM7Client.Controls.Add(this.label6);
            this.gbMM7Client.Controls.Add(this.tbSenderAddress);
            this.gbMM7Client.Controls.Add(this.label7);
            this.gbMM7Client.Controls.Add(this.tbProxy);
            this.gbMM7Client.Controls.Add(this.label8);
            this.gbMM7Client.Controls.Add(this.tbServiceCode);
            this.gbMM7Client.Controls.Add(this.label15);
            this.gbMM7Client.Dock = DockStyle.Fill;
            this.gbMM7Client.Location = new Point(0, 0);
            this.gbMM7Client.Name = "gbMM7Client";
            this.gbMM7Client.Size = new Size(411, 187);
            this.gbMM7Client.TabIndex = 42;
            this.gbMM7Client.TabStop = false;
            this.gbMM7Client.Text = "MM7 Client settings";
            // 
            // tbUrl
            // 
            this.tbUrl.Location = new Point(71, 20);
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.Size = new Size(326, 20);
            this.tbUrl.TabIndex = 23;
            this.tbUrl.Text = "http://localhost:8888/";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 23);
            this.label1.Name = "label1";
            this.label1.Size = new Size(57, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "Server Url:";
            // 
            // tbAuthId
            // 
            this.tbAuthId.Location = new Point(122, 46);
            this.tbAuthId.Name = "tbAuthId";
            this.tbAuthId.Size = new Size(88, 20);
            this.tbAuthId.TabIndex = 25;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(72, 49);
            this.label2.Name = "label2";
            this.label2.Size = new Size(44, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "Auth Id:";
            // 
            // tbAuthPw
            // 
            this.tbAuthPw.Location = new Point(288, 46);
            this.tbAuthPw.Name = "tbAuthPw";
            this.tbAuthPw.Size = new Size(109, 20);
            this.tbAuthPw.TabIndex = 27;
            this.tbAuthPw.UseSystemPasswordChar = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(223, 49);
            this.label3.Name = "label3";
            this.label3.Size = new Size(56, 13);
            this.label3.TabIndex = 28;
            this.label3.Text = "Password:";
            // 
            // tbVASPID
            // 
            this.tbVASPID.Location = new Point(10, 92);
            this.tbVASPID.Name = "tbVASPID";
            this.tbVASPID.Size = new Size(75, 20);
            this.tbVASPID.TabIndex = 29;
            this.tbVASPID.Text = "ExampleVasp";
            // 
            // tbVASID
            // 
            this.tbVASID.Location = new Point(91, 92);
            this.tbVASID.Name = "tbVASID";
            this.tbVASID.Size = new Size(75, 20);
            this.tbVASID.TabIndex = 30;
            this.tbVASID.Text = "MM7Test";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(7, 76);
            this.label5.Name = "label5";
            this.label5.Size = new Size(46, 13);
            this.label5.TabIndex = 31;
            this.label5.Text = "VASPID";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(88, 76);
            this.label6.Name = "label6";
            this.label6.Size = new Size(39, 13);
            this.label6.TabIndex = 32;
            this.label6.Text = "VASID";
            // 
            // tbSenderAddress
            // 
            this.tbSenderAddress.Location = new Point(172, 92);
            this.tbSenderAddress.Name = "tbSenderAddress";
            this.tbSenderAddress.Size = new Size(106, 20);
            this.tbSenderAddress.TabIndex = 33;
            this.tbSenderAddress.Text = "MM7Test@ExampleVasp";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(169, 76);
            this.label7.Name = "label7";
            this.label7.Size = new Size(79, 13);
            this.label7.TabIndex = 34;
            this.label7.Text = "SenderAddress";
            // 
            // tbProxy
            // 
            this.tbProxy.Location = new Point(66, 122);
            this.tbProxy.Name = "tbProxy";
            this.tbProxy.Size = new Size(199, 20);
            this.tbProxy.TabIndex = 35;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(9, 126);
            this.label8.Name = "label8";
            this.label8.Size = new Size(52, 13);
            this.label8.TabIndex = 36;
            this.label8.Text = "Proxy Url:";
            // 
            // tbServiceCode
            // 
            this.tbServiceCode.Location = new Point(284, 92);
            this.tbServiceCode.Name = "tbServiceCode";
            this.tbServiceCode.Size = new Size(66, 20);
            this.tbServiceCode.TabIndex = 38;
            this.tbServiceCode.Text = "MM7Test";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(281, 76);
            this.label15.Name = "label15";
            this.label15.Size = new Size(68, 13);
            this.label15.TabIndex = 39;
            this.label15.Text = "ServiceCode";
            // 
            // MM7ClientControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbMM7Client);
            this.Name = "MM7ClientControl";
            this.Size = new Size(411, 187);
            this.gbMM7Client.ResumeLayout(false);
            this.gbMM7Client.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
