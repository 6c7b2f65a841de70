/*
 * Forwards the directory, file name and filter to one OpenFileDialog held for the wrapper's
 * lifetime, so values set before ShowDialog apply to it and FileName reads back the user's choice
 * afterwards.
 */
using System.Windows.Forms;

namespace EndNote
{
    /// <summary>
    /// The file picker used by Preferences; WinForms' OpenFileDialog does the work.
    /// </summary>
    public class OpenFileDialogEN
    {
        private OpenFileDialog dialog = new OpenFileDialog();

        public string InitialDirectory
        {
            get { return dialog.InitialDirectory; }
            set { dialog.InitialDirectory = value; }
        }

        public string FileName
        {
            get { return dialog.FileName; }
            set { dialog.FileName = value; }
        }

        public string Filter
        {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }

        public DialogResult ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }
}
