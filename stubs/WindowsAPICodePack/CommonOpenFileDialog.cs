// Stand-in for the Windows API Code Pack's folder dialog, which can't be had here: only the
// members that MainWindow calls, handing the work to the Windows Forms FolderBrowserDialog.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        private readonly string title;

        public CommonOpenFileDialog(string title)
        {
            this.title = title;
        }

        /// <summary>Set true by the program; this stand-in always picks folders.</summary>
        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = title })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return CommonFileDialogResult.Cancel;
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
