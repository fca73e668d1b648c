/*
 * Scans a chosen folder tree for executables and lists each one's version resource in a data grid.
 * The folder button fills the path text box from a folder picker, and the scan button reads that
 * path. The scan button rebuilds the grid columns and a DataTable with matching column names, then
 * walks the tree lazily through EnumerateDirectoryTree. It collects matching paths per folder with
 * the catching GetFiles overload and reads each file's FileVersionInfo into one row. The filled
 * table becomes the grid's DataContext, and each scan replaces the table from the previous one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace exeGetpropertyList
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the rows of the most recent scan; Button_Click_1 assigns a fresh table on every
        /// click, so it never accumulates rows across scans.
        /// </summary>
        private DataTable m_dt;

        public MainWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Plain holder with four settable properties and no behaviour of its own.
        /// </summary>
        public class TestItem
        {
            public int Id { get; set; }

            public string Name { get; set; }

            public int Age { get; set; }

            public string Gender { get; set; }
        }

        /// <summary>
        /// Builds the grid columns and the table first, then fills the table and binds it only
        /// after every file has been read, so the grid sees a complete table in one assignment.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps repeated clicks from stacking a second set of identical
            // columns.
            DataGridWindow.Columns.Clear();
            // Each Binding path is a column name of m_dt added below; renaming one side without
            // the other leaves that grid column empty.
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "オリジナルファイル名", IsReadOnly = false, FontSize = 12, Binding = new Binding("OriginalFilename") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品名", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductName") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品バージョン", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductVersion") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品メジャーバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductMajorPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品マイナバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductMinorPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品プライベートバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductPrivatePart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "製品ビルド番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("ProductBuildPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "バージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("FileVersion") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "メジャーバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("FileMajorPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "マイナバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("FileMinorPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "プライベートパート番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("FilePrivatePart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "ビルド番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("FileBuildPart") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "プライベートバージョン番号", IsReadOnly = false, FontSize = 12, Binding = new Binding("PrivateBuild") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "スペシャルビルド", IsReadOnly = false, FontSize = 12, Binding = new Binding("SpecialBuild") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "説明", IsReadOnly = false, FontSize = 12, Binding = new Binding("FileDescription") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "著作権", IsReadOnly = false, FontSize = 12, Binding = new Binding("LegalCopyright") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "会社名", IsReadOnly = false, FontSize = 12, Binding = new Binding("CompanyName") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "コメント", IsReadOnly = false, FontSize = 12, Binding = new Binding("Comments") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "内部名", IsReadOnly = false, FontSize = 12, Binding = new Binding("InternalName") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "言語", IsReadOnly = false, FontSize = 12, Binding = new Binding("Language") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "商標", IsReadOnly = false, FontSize = 12, Binding = new Binding("LegalTrademarks") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "デバッグ情報", IsReadOnly = false, FontSize = 12, Binding = new Binding("IsDebug") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "パッチ", IsReadOnly = false, FontSize = 12, Binding = new Binding("IsPatched") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "プレスリリース", IsReadOnly = false, FontSize = 12, Binding = new Binding("IsPreRelease") });
            // This column shows the IsSpecialBuild flag, not the SpecialBuild text.
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "スペシャルビルドフラグ", IsReadOnly = false, FontSize = 12, Binding = new Binding("IsSpecialBuild") });
            DataGridWindow.Columns.Add(new DataGridTextColumn() { Header = "ファイルパス", IsReadOnly = false, FontSize = 12, Binding = new Binding("FilePath") });
            // Created before the empty-path check, so even an empty text box produces an empty,
            // correctly shaped table.
            m_dt = new DataTable("DataGridTest");
            this.m_dt.Columns.Add(new DataColumn("OriginalFilename", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductName", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductVersion", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductMajorPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductMinorPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductPrivatePart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("ProductBuildPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FileVersion", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FileMajorPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FileMinorPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FilePrivatePart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FileBuildPart", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("PrivateBuild", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("SpecialBuild", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("FileDescription", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("LegalCopyright", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("CompanyName", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("Comments", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("InternalName", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("Language", typeof(string)));
            this.m_dt.Columns.Add(new DataColumn("LegalTrademarks", typeof(string)));
            // Built with a name only, these four flag columns get DataColumn's default string
            // type, the same as the typed columns around them.
            this.m_dt.Columns.Add(new DataColumn("IsDebug"));
            this.m_dt.Columns.Add(new DataColumn("IsPatched"));
            this.m_dt.Columns.Add(new DataColumn("IsPreRelease"));
            this.m_dt.Columns.Add(new DataColumn("IsSpecialBuild"));
            this.m_dt.Columns.Add(new DataColumn("FilePath", typeof(string)));
            // Only an exactly empty string stops the scan; text of just spaces goes on and is
            // handed to the directory walk as a path.
            if (TextBox1.Text.Equals("")) return;
            // The chosen folder itself is scanned first, then every subdirectory that can be listed.
            var directory =
                from dir in EnumerateDirectoryTree(TextBox1.Text)
                select dir;
            // Paths from all folders are gathered here before any version data is read, so reading
            // version info starts only after the whole tree has been listed.
            List<string> filepath = new List<string>();
            // The tree is walked lazily as this loop pulls each directory, so listing and file
            // filtering are interleaved folder by folder.
            foreach (var dir in directory)
            {
                // GetFiles compares extensions ignoring case, so ".Exe" is found too.
                string[] file = GetFiles(dir, ".exe", ".EXE");

                // GetFiles returns null only after it has already shown the access-denied message;
                // that folder is then skipped and the scan goes on.
                if (file == null)
                {
                    continue;
                }

                // Folders with no matching files add an empty array, which contributes nothing.
                filepath.AddRange(file);
            }

            foreach (string file in filepath)
            {
                // Reads the version resource of one file; the fields below are copied into the row
                // one by one under the same names.
                var list = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
                DataRow dr = m_dt.NewRow();
                dr["OriginalFilename"] = list.OriginalFilename;
                dr["ProductName"] = list.ProductName;
                dr["ProductVersion"] = list.ProductVersion;
                dr["ProductMajorPart"] = list.ProductMajorPart;
                dr["ProductMinorPart"] = list.ProductMinorPart;
                dr["ProductPrivatePart"] = list.ProductPrivatePart;
                dr["ProductBuildPart"] = list.ProductBuildPart;
                dr["FileVersion"] = list.FileVersion;
                dr["FileMajorPart"] = list.FileMajorPart;
                dr["FileMinorPart"] = list.FileMinorPart;
                dr["FilePrivatePart"] = list.FilePrivatePart;
                dr["FileBuildPart"] = list.FileBuildPart;
                dr["PrivateBuild"] = list.PrivateBuild;
                dr["SpecialBuild"] = list.SpecialBuild;
                dr["FileDescription"] = list.FileDescription;
                dr["LegalCopyright"] = list.LegalCopyright;
                dr["CompanyName"] = list.CompanyName;
                dr["Comments"] = list.Comments;
                dr["InternalName"] = list.InternalName;
                dr["Language"] = list.Language;
                dr["LegalTrademarks"] = list.LegalTrademarks;
                dr["IsDebug"] = list.IsDebug;
                dr["IsPatched"] = list.IsPatched;
                dr["IsPreRelease"] = list.IsPreRelease;
                dr["IsSpecialBuild"] = list.IsSpecialBuild;
                // The full path comes from the scan rather than from the version resource, so
                // every row can be traced to its file.
                dr["FilePath"] = file;
                // Rows keep the order the paths were gathered in: folder by folder in walk order,
                // files within a folder in the order Directory.GetFiles returned them.
                m_dt.Rows.Add(dr);
            }

            // Handing over the table only after filling lets the grid pick up the finished result
            // once.
            this.DataGridWindow.DataContext = m_dt;
        }

        /// <summary>
        /// Lists every file in the one folder with the "*.*" pattern, then keeps those whose path
        /// ends with any given extension; for example "setup.Exe" passes ".exe", while "readme.txt"
        /// matches neither argument.
        /// </summary>
        public static string[] GetFiles(string path, params string[] extensions)
        {
            // ToArray runs inside the try, so an exception from listing the folder is caught here.
            try
            {
                return Directory.GetFiles(path, "*.*")
                .Where(c => extensions.Any(extension => c.EndsWith(extension, StringComparison.OrdinalIgnoreCase)))
                .ToArray();
            }
            catch (Exception)
            {
                // The same message is shown whatever exception arrived, and one dialog per failing
                // folder appears, each pausing the scan until dismissed.
                MessageBox.Show("アクセスが拒否されました。\n管理者権限で実行することで解消する可能性があります。", "エラー", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }

        /// <summary>
        /// Same filter as above, but the search option is passed through, so AllDirectories lists
        /// the whole subtree in one call; it has no catch, so any exception from Directory.GetFiles
        /// reaches the caller.
        /// </summary>
        public static string[] GetFiles(string path, SearchOption searchOption, params string[] extensions) =>
            Directory.GetFiles(path, "*.*", searchOption)
                .Where(c => extensions.Any(extension => c.EndsWith(extension, StringComparison.OrdinalIgnoreCase)))
                .ToArray();

        /// <summary>
        /// Yields path and every directory below it; below a directory that cannot be listed,
        /// nothing more is yielded, and the walk goes on with the rest.
        /// </summary>
        private static IEnumerable<string> EnumerateDirectoryTree(string path)
        {
            // The path itself is yielded before its subdirectories are listed, so a folder that
            // cannot be listed is still handed to the caller once.
            yield return path;
            string[] subdirectories;
            try
            {
                // Only this call is guarded; an exception from it ends just this level, and the
                // caller's loop moves on to the next sibling.
                subdirectories = Directory.GetDirectories(path);
            }
            catch (Exception)
            {
                yield break;
            }

            // Depth-first, parent before children: with root A holding B and C, and B holding D,
            // the walk yields A, B, D, C, taking siblings in the order GetDirectories returned
            // them.
            foreach (var subdirectory in subdirectories)
            {
                // Each nesting level adds another iterator in the chain, so a directory at depth n
                // passes through n yield returns to reach the caller.
                foreach (var dir in EnumerateDirectoryTree(subdirectory))
                {
                    yield return dir;
                }
            }
        }

        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            // The dialog title is the text passed here; IsFolderPicker below makes it return a
            // folder instead of a file.
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog("フォルダ選択");
            dlg.IsFolderPicker = true;

            // On cancel or close the text box keeps its previous value.
            if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // With folder picking on, FileName holds the chosen folder's full path, which the
                // scan button later reads from the text box.
                TextBox1.Text = dlg.FileName;
            }
        }
    }
}
