/*
 * Turns three tabs of input fields into send requests raised as events, so the actual sending is
 * left to whichever subscriber handles them. Each send button builds an argument object from its
 * tab's text boxes. Only the recipient is trimmed, and the file path is converted to an absolute
 * path through Helper. The search buttons write the chosen file back as a relative path.
 * SetFilesPath overwrites the designer's default paths, so it takes effect only after
 * construction.
 */
using System;
using System.Windows.Forms;

namespace MM7ClientDemo.Controls
{
    public partial class VASPActionsControl : UserControl
    {
        public VASPActionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces each sample path with one under the given folder; for example, path C:\files
        /// gives C:\files\video\video.smil for the SMIL tab.
        /// </summary>
        public void SetFilesPath(string path)
        {
            tbMMSFilePath.Text = System.IO.Path.Combine(path, "waterflow.mms");
            tbSmilFilePath.Text = System.IO.Path.Combine(path, @"video\video.smil");
            tbMMSImage.Text = System.IO.Path.Combine(path, "waterflow_small.jpg");
        }

        /// <summary>
        /// A click does nothing when no handler is subscribed, because each handler invokes its
        /// event through the null-conditional operator.
        /// </summary>
        public event Action<MMSFileArgs> SendMMSFile;
        public event Action<SimpleMMSArgs> SendSimpleMMS;
        public event Action<SmilMMSArgs> SendSmilMMS;
        private void bSend_Click(object sender, EventArgs e)
        {
            SendMMSFile?.Invoke(new MMSFileArgs
            {
                Recipient = tbTo.Text.Trim(),
                FilePath = Helper.GetAbsolutePath(tbMMSFilePath.Text)
            });

        }

        private void bSendSimpleMMS_Click(object sender, EventArgs e)
        {
            SendSimpleMMS?.Invoke(new SimpleMMSArgs
            {
                Recipient = tbTo2.Text.Trim(),
                Subject = tbMMSSubject.Text,
                MessageText = tbMMSText.Text,
                ImageFilePath = Helper.GetAbsolutePath(tbMMSImage.Text)
            });

        }

        private void bSendSmilMMS_Click(object sender, EventArgs e)
        {
            SendSmilMMS?.Invoke( new SmilMMSArgs
            {
                Recipient = tbSmilTo.Text.Trim(),
                Subject = tbSmilSubject.Text,
                SmilFilePath = Helper.GetAbsolutePath(tbSmilFilePath.Text)

            });

        }

        private void bOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                tbMMSFilePath.Text = Helper.GetRelativePath(openFileDialog1.FileName);
            }
        }


        private void bOpenImage_Click(object sender, EventArgs e)
        {
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                tbMMSImage.Text = Helper.GetRelativePath(openFileDialog2.FileName);
            }
        }

        /// <summary>
        /// Shares openFileDialog2, whose filter allows all files, with the image search button.
        /// </summary>
        private void bSmilSelect_Click(object sender, EventArgs e)
        {
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                tbSmilFilePath.Text = Helper.GetRelativePath(openFileDialog2.FileName);
            }
        }
    }

}
