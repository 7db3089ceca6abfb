namespace MM7ClientDemo.Controls
{
    partial class VASPActionsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabMMSFile = new System.Windows.Forms.TabPage();
            this.label9 = new System.Windows.Forms.Label();
            this.tbTo = new System.Windows.Forms.TextBox();
            this.bOpen = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.tbMMSFilePath = new System.Windows.Forms.TextBox();
            this.bSend = new System.Windows.Forms.Button();
            this.tpSendSmil = new System.Windows.Forms.TabPage();
            this.label16 = new System.Windows.Forms.Label();
            this.tbSmilTo = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.tbSmilSubject = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tbSmilFilePath = new System.Windows.Forms.TextBox();
            this.bSendSmilMMS = new System.Windows.Forms.Button();
            this.bSmilSelect = new System.Windows.Forms.Button();
            this.tabSimpleMMS = new System.Windows.Forms.TabPage();
            this.label14 = new System.Windows.Forms.Label();
            this.tbMMSSubject = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tbMMSText = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbTo2 = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.tbMMSImage = new System.Windows.Forms.TextBox();
            this.bSendSimpleMMS = new System.Windows.Forms.Button();
            this.bSearchImageFile = new System.Windows.Forms.Button();
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.tabControl1.SuspendLayout();
            this.tabMMSFile.SuspendLayout();
            this.tpSendSmil.SuspendLayout();
            this.tabSimpleMMS.SuspendLayout();
            this.SuspendLayout();
            this.tabControl1.Controls.Add(this.tabMMSFile);
            this.tabControl1.Controls.Add(this.tpSendSmil);
            this.tabControl1.Controls.Add(this.tabSimpleMMS);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(401, 400);
            this.tabControl1.TabIndex = 38;
            // 
            // tabMMSFile
            // 
            this.tabMMSFile.Controls.Add(this.label9);
            this.tabMMSFile.Controls.Add(this.tbTo);
            this.tabMMSFile.Controls.Add(this.bOpen);
            this.tabMMSFile.Controls.Add(this.label4);
            this.tabMMSFile.Controls.Add(this.tbMMSFilePath);
            this.tabMMSFile.Controls.Add(this.bSend);
            this.tabMMSFile.Location = new System.Drawing.Point(4, 22);
            this.tabMMSFile.Name = "tabMMSFile";
            this.tabMMSFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabMMSFile.Size = new System.Drawing.Size(393, 374);
            this.tabMMSFile.TabIndex = 0;
            this.tabMMSFile.Text = "Send MMS file";
            this.tabMMSFile.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(9, 46);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 13);
            this.label9.TabIndex = 25;
            this.label9.Text = "Recipient:";
            // 
            // tbTo
            // 
            this.tbTo.Location = new System.Drawing.Point(96, 43);
            this.tbTo.Name = "tbTo";
            this.tbTo.Size = new System.Drawing.Size(137, 20);
            this.tbTo.TabIndex = 24;
            this.tbTo.Text = "+7 927 1234567";
            // 
            // bOpen
            // 
            this.bOpen.Location = new System.Drawing.Point(315, 17);
            this.bOpen.Name = "bOpen";
            this.bOpen.Size = new System.Drawing.Size(72, 20);
            this.bOpen.TabIndex = 23;
            this.bOpen.Text = "Search File";
            this.bOpen.UseVisualStyleBackColor = true;
            this.bOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "MMS file path:";
            // 
            // tbMMSFilePath
            // 
            this.tbMMSFilePath.Location = new System.Drawing.Point(96, 17);
            this.tbMMSFilePath.Name = "tbMMSFilePath";
            this.tbMMSFilePath.Size = new System.Drawing.Size(213, 20);
            this.tbMMSFilePath.TabIndex = 21;
            this.tbMMSFilePath.Text = @"..\..\..\..\files\waterflow.mms";
            // 
            // bSend
            // 
            this.bSend.Location = new System.Drawing.Point(96, 79);
            this.bSend.Name = "bSend";
            this.bSend.Size = new System.Drawing.Size(75, 23);
            this.bSend.TabIndex = 20;
            this.bSend.Text = "Send MMS";
            this.bSend.UseVisualStyleBackColor = true;
            this.bSend.Click += new System.EventHandler(this.bSend_Click);
            // 
            // tpSendSmil
            // 
            this.tpSendSmil.Controls.Add(this.label16);
            this.tpSendSmil.Controls.Add(this.tbSmilTo);
            this.tpSendSmil.Controls.Add(this.label18);
            this.tpSendSmil.Controls.Add(this.tbSmilSubject);
            this.tpSendSmil.Controls.Add(this.label17);
            this.tpSendSmil.Controls.Add(this.tbSmilFilePath);
            this.tpSendSmil.Controls.Add(this.bSendSmilMMS);
            this.tpSendSmil.Controls.Add(this.bSmilSelect);
            this.tpSendSmil.Location = new System.Drawing.Point(4, 22);
            this.tpSendSmil.Name = "tpSendSmil";
            this.tpSendSmil.Padding = new System.Windows.Forms.Padding(3);
            this.tpSendSmil.Size = new System.Drawing.Size(393, 374);
            this.tpSendSmil.TabIndex = 3;
            this.tpSendSmil.Text = "Send SMIL file";
            this.tpSendSmil.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(15, 9);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(55, 13);
            this.label16.TabIndex = 39;
            this.label16.Text = "Recipient:";
            // 
            // tbSmilTo
            // 
            this.tbSmilTo.Location = new System.Drawing.Point(102, 6);
            this.tbSmilTo.Name = "tbSmilTo";
            this.tbSmilTo.Size = new System.Drawing.Size(137, 20);
            this.tbSmilTo.TabIndex = 38;
            this.tbSmilTo.Text = "+7 927 1234567";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(24, 32);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(46, 13);
            this.label18.TabIndex = 37;
            this.label18.Text = "Subject:";
            // 
            // tbSmilSubject
            // 
            this.tbSmilSubject.Location = new System.Drawing.Point(102, 29);
            this.tbSmilSubject.Name = "tbSmilSubject";
            this.tbSmilSubject.Size = new System.Drawing.Size(272, 20);
            this.tbSmilSubject.TabIndex = 36;
            this.tbSmilSubject.Text = "Test MMS";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(15, 80);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(75, 13);
            this.label17.TabIndex = 28;
            this.label17.Text = "SMIL file path:";
            // 
            // tbSmilFilePath
            // 
            this.tbSmilFilePath.Location = new System.Drawing.Point(102, 77);
            this.tbSmilFilePath.Name = "tbSmilFilePath";
            this.tbSmilFilePath.Size = new System.Drawing.Size(186, 20);
            this.tbSmilFilePath.TabIndex = 27;
            this.tbSmilFilePath.Text = @"..\..\..\files\video\video.smil";
            // 
            // bSendSmilMMS
            // 
            this.bSendSmilMMS.Location = new System.Drawing.Point(102, 112);
            this.bSendSmilMMS.Name = "bSendSmilMMS";
            this.bSendSmilMMS.Size = new System.Drawing.Size(75, 23);
            this.bSendSmilMMS.TabIndex = 26;
            this.bSendSmilMMS.Text = "Send MMS";
            this.bSendSmilMMS.UseVisualStyleBackColor = true;
            this.bSendSmilMMS.Click += new System.EventHandler(this.bSendSmilMMS_Click);
            // 
            // bSmilSelect
            // 
            this.bSmilSelect.Location = new System.Drawing.Point(300, 78);
            this.bSmilSelect.Name = "bSmilSelect";
            this.bSmilSelect.Size = new System.Drawing.Size(74, 20);
            this.bSmilSelect.TabIndex = 29;
            this.bSmilSelect.Text = "Search File";
            this.bSmilSelect.UseVisualStyleBackColor = false;
            this.bSmilSelect.Click += new System.EventHandler(this.bSmilSelect_Click);
            // 
            // tabSimpleMMS
            // 
            this.tabSimpleMMS.Controls.Add(this.label14);
            this.tabSimpleMMS.Controls.Add(this.tbMMSSubject);
            this.tabSimpleMMS.Controls.Add(this.label12);
            this.tabSimpleMMS.Controls.Add(this.tbMMSText);
            this.tabSimpleMMS.Controls.Add(this.label10);
            this.tabSimpleMMS.Controls.Add(this.tbTo2);
            this.tabSimpleMMS.Controls.Add(this.label11);
            this.tabSimpleMMS.Controls.Add(this.tbMMSImage);
            this.tabSimpleMMS.Controls.Add(this.bSendSimpleMMS);
            this.tabSimpleMMS.Controls.Add(this.bSearchImageFile);
            this.tabSimpleMMS.Location = new System.Drawing.Point(4, 22);
            this.tabSimpleMMS.Name = "tabSimpleMMS";
            this.tabSimpleMMS.Padding = new System.Windows.Forms.Padding(3);
            this.tabSimpleMMS.Size = new System.Drawing.Size(393, 374);
            this.tabSimpleMMS.TabIndex = 1;
            this.tabSimpleMMS.Text = "Send Simple MMS";
            this.tabSimpleMMS.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(7, 13);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(46, 13);
            this.label14.TabIndex = 35;
            this.label14.Text = "Subject:";
            // 
            // tbMMSSubject
            // 
            this.tbMMSSubject.Location = new System.Drawing.Point(91, 10);
            this.tbMMSSubject.Name = "tbMMSSubject";
            this.tbMMSSubject.Size = new System.Drawing.Size(281, 20);
            this.tbMMSSubject.TabIndex = 34;
            this.tbMMSSubject.Text = "Waterflow";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 65);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(31, 13);
            this.label12.TabIndex = 33;
            this.label12.Text = "Text:";
            // 
            // tbMMSText
            // 
            this.tbMMSText.Location = new System.Drawing.Point(91, 62);
            this.tbMMSText.Multiline = true;
            this.tbMMSText.Name = "tbMMSText";
            this.tbMMSText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbMMSText.Size = new System.Drawing.Size(281, 43);
            this.tbMMSText.TabIndex = 32;
            this.tbMMSText.Text = "My favorite waterflow shot.";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(7, 114);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(55, 13);
            this.label10.TabIndex = 31;
            this.label10.Text = "Recipient:";
            // 
            // tbTo2
            // 
            this.tbTo2.Location = new System.Drawing.Point(91, 111);
            this.tbTo2.Name = "tbTo2";
            this.tbTo2.Size = new System.Drawing.Size(137, 20);
            this.tbTo2.TabIndex = 30;
            this.tbTo2.Text = "+7 927 1234567";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 39);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(55, 13);
            this.label11.TabIndex = 28;
            this.label11.Text = "Image file:";
            // 
            // tbMMSImage
            // 
            this.tbMMSImage.Location = new System.Drawing.Point(91, 36);
            this.tbMMSImage.Name = "tbMMSImage";
            this.tbMMSImage.Size = new System.Drawing.Size(200, 20);
            this.tbMMSImage.TabIndex = 27;
            this.tbMMSImage.Text = @"waterflow_small.jpg";
            // 
            // bSendSimpleMMS
            // 
            this.bSendSimpleMMS.Location = new System.Drawing.Point(91, 137);
            this.bSendSimpleMMS.Name = "bSendSimpleMMS";
            this.bSendSimpleMMS.Size = new System.Drawing.Size(75, 23);
            this.bSendSimpleMMS.TabIndex = 26;
            this.bSendSimpleMMS.Text = "Send MMS";
            this.bSendSimpleMMS.UseVisualStyleBackColor = true;
            this.bSendSimpleMMS.Click += new System.EventHandler(this.bSendSimpleMMS_Click);
            // 
            // bSearchImageFile
            // 
            this.bSearchImageFile.Location = new System.Drawing.Point(297, 36);
            this.bSearchImageFile.Name = "bSearchImageFile";
            this.bSearchImageFile.Size = new System.Drawing.Size(75, 20);
            this.bSearchImageFile.TabIndex = 29;
            this.bSearchImageFile.Text = "Search File";
            this.bSearchImageFile.UseVisualStyleBackColor = true;
            this.bSearchImageFile.Click += new System.EventHandler(this.bOpenImage_Click);
            // 
            // openFileDialog2
            // 
            this.openFileDialog2.Filter = "All Files|*.*";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "MMS files|*.mms";
            // 
            // VASPActionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "VASPActionsControl";
            this.Size = new System.Drawing.Size(401, 400);
            this.tabControl1.ResumeLayout(false);
            this.tabMMSFile.ResumeLayout(false);
            this.tabMMSFile.PerformLayout();
            this.tpSendSmil.ResumeLayout(false);
            this.tpSendSmil.PerformLayout();
            this.tabSimpleMMS.ResumeLayout(false);
            this.tabSimpleMMS.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabMMSFile;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbTo;
        private System.Windows.Forms.Button bOpen;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbMMSFilePath;
        private System.Windows.Forms.Button bSend;
        private System.Windows.Forms.TabPage tpSendSmil;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox tbSmilTo;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox tbSmilSubject;
        private System.Windows.Forms.Button bSmilSelect;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox tbSmilFilePath;
        private System.Windows.Forms.Button bSendSmilMMS;
        private System.Windows.Forms.TabPage tabSimpleMMS;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox tbMMSSubject;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox tbMMSText;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbTo2;
        private System.Windows.Forms.Button bSearchImageFile;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox tbMMSImage;
        private System.Windows.Forms.Button bSendSimpleMMS;
        private System.Windows.Forms.OpenFileDialog openFileDialog2;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
