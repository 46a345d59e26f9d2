/*
 * Lists the recordings that two recorder sources on a connected phone, VoiceMemos and SpeakEasy,
 * keep in SQLite databases, and lets the user play, export or delete them. InitControls builds the
 * lists and menu. LoadPhoneData then copies each source's database into the temp folder and reads
 * its rows into the voiceMemos and speakEasys lists, which the Populate methods turn into list
 * items grouped by date. The left tree sets currentSelectRecorderType, and the export, delete,
 * selection and save-path code all branch on that field. Export downloads each file to a .temp
 * path and moves it into place, while deletion removes the audio on the phone, deletes the rows
 * from the local database copy and copies that file back. Progress callbacks may arrive off the UI
 * thread and are passed through Invoke before they touch controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PriviZo.Functions.Record.Entity;
using PriviZo.Mobile.iPhone;
using PriviZo.SDK.Utility;
using PriviZo.SDK.Windows.Forms;
using PriviZo.Windows.Forms;
using PriviZo.Windows.Controls;

namespace PriviZo.Functions.Record
{
    /// <summary>
    /// 音频录音窗体
    /// </summary>
    public partial class RecordForm : ndGuiBaseForm
    {
        /// <summary>
        /// 手机接口
        /// </summary>
        private iPhoneInterface ndMobile;
        /// <summary>
        /// 删除本地的数据库文件
        /// </summary>
        private string speakEasyPXLdbPCTempPath = SDK.Utility.Folder.TempFolder + "SpeakEasyPXL.db";
        /// <summary>
        /// Local copy of the SpeakEasy database found inside an app folder. It is kept apart from
        /// the PXL copy so each one can be read and written back on its own.
        /// </summary>
        private string speakEasyIPAdbPCTempPath = SDK.Utility.Folder.TempFolder + "SpeakEasyIPA.db";
        /// <summary>
        /// 录音文件的临时存储路径
        /// </summary>
        private string recordingFilesPCTempDirectory = SDK.Utility.Folder.TempFolder + "Recordings\\";
        /// <summary>
        /// Local copy of the VoiceMemos database. Deletions are made in this file, which is then
        /// copied back over the database on the phone.
        /// </summary>
        private string voiceMemosdbPCTempPath = SDK.Utility.Folder.TempFolder + "Recordings.db";
        private string installationplistPCPath = SDK.Utility.Folder.TempFolder + "Recordings\\com.apple.mobile.installation.plist";
        /// <summary>
        /// Phone path of the Documents folder of the app-installed SpeakEasy.
        /// IsSpeakEasyInstalledByIPA sets it, and it becomes the prefix of every IPA recording
        /// path.
        /// </summary>
        private string speakEasyIPAPhoneDirectory = string.Empty;
        /// <summary>
        /// Phone path of the app-installed SpeakEasy database. It stays empty until
        /// IsSpeakEasyInstalledByIPA finds one, and it is both the download source and the target
        /// when the edited copy is written back.
        /// </summary>
        private string ipaDbPhonePath = string.Empty;
        /// <summary>
        /// Folder chosen in the export dialog. GetSavePath and the folder-opening step in
        /// ExportRecordingFile build on it, so it must be set before either of them runs.
        /// </summary>
        private string saveFolder = string.Empty;
        /// <summary>
        /// 记录录音功能是否可用
        /// </summary>
        private RecorderType recorderType;
        /// <summary>
        /// 当前选择的录音
        /// </summary>
        private RecorderType currentSelectRecorderType;
        /// <summary>
        /// 声音备忘录
        /// </summary>
        private List<VoiceMemos> voiceMemos;
        /// <summary>
        /// 迅捷录音笔
        /// </summary>
        private List<SpeakEasy> speakEasys;
        /// <summary>
        /// 语音备忘录数据库连接字段
        /// </summary>
        private string voiceMemosConnectionStr;
        /// <summary>
        /// SpeakEasy数据库连接字段
        /// </summary>
        private string speakEasyPXLConnectionStr;
        /// <summary>
        /// IPA安装的SpeakEasy数据库连接
        /// </summary>
        private string speakEasyIPAConnectionStr;
        /// <summary>
        /// 右键菜单
        /// </summary>
        private ContextMenuStrip rightClickMenu = new ContextMenuStrip();
        /// <summary>
        /// Created on the first export and reused after that. Its TotalSize, its skip table and its
        /// skip and cancel flags carry state between DownloadDataTransfer and ExportRecordingFile.
        /// </summary>
        private ProgressForm downProcessForm;
        /// <summary>
        /// 替换因没有录入内容而为空的行的背景色
        /// </summary>
        private Color tipColor = Color.FromArgb(255, 209, 114);
        /// <summary>
        /// Set of titles already handed out by GetUniqueSpeakEasyTitle. Only the keys matter and
        /// the values are empty strings. It has to be created before that method runs.
        /// </summary>
        private Dictionary<string, string> speakTitlesDict;
        /// <summary>
        /// Compared with the file passed to DownloadDataTransfer to decide whether the display name
        /// has to be worked out again.
        /// </summary>
        private string currentTransferFile = string.Empty;
        /// <summary>
        /// Save path shown in the progress form for the file being transferred. The form also shows
        /// it with a .temp suffix, which is the name the download actually writes.
        /// </summary>
        private string friendlyFileName = string.Empty;

        /// <summary> 
        /// 构造函数
        /// </summary>
        public RecordForm(Mobile.iPhone.iPhoneInterface Mobile, Windows.Forms.ResourceInterface iResource)
        {
            // The phone and resource interfaces are stored before InitializeComponent, and
            // InitControls, SetInterface and every handler read them later.
            this.ndMobile = Mobile;
            this.ndResource = iResource;
            InitializeComponent();
        }

        /// <summary>
        /// Runs the whole start-up. It shows a wait form, builds the tree, the menu and both lists,
        /// hooks the connect event and then loads the phone data. The tree and lists must exist
        /// before LoadPhoneData, because loading fills the lists and may check a tree node.
        /// </summary>
        protected override void InitControls()
        {
            base.InitControls();
            // The wait form stays up through the data load. It is closed only at the end of this
            // method, after LoadPhoneData returns.
            ndWaitForm ndWaitForm = new ndWaitForm();
            ndWaitForm.ShowAndSetText(string.Format(this.ndResource.Language.GetString("Common.Message.WaitConnect"), this.ndResource.Language.GetString("Record.Text")));

            // Waits one second with the wait text shown before anything else is built.
            Common2.WaitSeconds(1);
            this.InitLeftTree();

            // Clearing first stops a second call from adding the menu items twice.
            rightClickMenu.Items.Clear();

            // The last argument of each item is its Name. SetInterface, rightClickMenu_Click and
            // rightClickMenu_Opening all look items up by these names, so the four places must
            // stay in step.
            rightClickMenu.Items.Add(new ToolStripMenuItem("export",null,rightClickMenu_Click, "export"));
            rightClickMenu.Items.Add(new ToolStripMenuItem("delete",null,rightClickMenu_Click,"delete") { });
            rightClickMenu.Items.Add(new ToolStripSeparator());
            rightClickMenu.Items.Add(new ToolStripMenuItem("selectAll", global::PriviZo.Functions.Record.Properties.Resources.SelectAll, rightClickMenu_Click,"selectAll"));
            rightClickMenu.Items.Add(new ToolStripMenuItem("selectNone", global::PriviZo.Functions.Record.Properties.Resources.SelectNone, rightClickMenu_Click, "selectNone"));
            rightClickMenu.Items.Add(new ToolStripMenuItem("reverseSelect", global::PriviZo.Functions.Record.Properties.Resources.SelectInv, rightClickMenu_Click, "reverseSelect"));
            // Opening enables or disables items from the counts of the current list just before
            // the menu shows.
            rightClickMenu.Opening += new System.ComponentModel.CancelEventHandler(rightClickMenu_Opening);
            //SpeakEasy lvSpeakEasy init
            this.lvSpeakEasy.View = View.Details;
            this.lvSpeakEasy.Dock = DockStyle.Fill;
            this.lvSpeakEasy.ShowGroups = true;
            this.lvSpeakEasy.MultiSelect = true;
            this.lvSpeakEasy.Scrollable = true;
            // Column widths are fractions of this width. With the designer width of 206, lvWidth
            // is 181, and integer division gives the SpeakEasy columns 45, 45, 20, 30 and 36
            // pixels.
            int lvWidth = this.lvVoiceMemos.Width - 25;
            this.lvSpeakEasy.GridLines = false;
            this.lvSpeakEasy.FullRowSelect = true;
            this.lvSpeakEasy.MultiSelect = true;
            this.lvSpeakEasy.LabelEdit = false;
            this.lvSpeakEasy.HideSelection = false;
            // Both lists share this one menu. Its handlers act on whichever list
            // GetCurrentListView returns, which is not always the list that was clicked.
            this.lvSpeakEasy.ContextMenuStrip = rightClickMenu;
            // Removing the handler before adding it keeps a single subscription if this method
            // runs more than once.
            this.lvSpeakEasy.DoubleClick -= new EventHandler(lvSpeakEasy_DoubleClick);
            this.lvSpeakEasy.DoubleClick += new EventHandler(lvSpeakEasy_DoubleClick);
            // MouseUp drives the export button, so code elsewhere that changes the selection sets
            // btnExport itself.
            this.lvSpeakEasy.MouseUp += new MouseEventHandler(lvSpeakEasy_MouseUp);
            this.lvSpeakEasy.ShowItemToolTips = true;
            this.lvSpeakEasy.Columns.Clear();
            // SetInterface uses the column keys to replace these default headers. The column order
            // also fixes index 3 as the size column in lvSpeakEasy_ColumnClick.
            this.lvSpeakEasy.Columns.Add("name", "名称", (lvWidth / 4), HorizontalAlignment.Center, null);
            this.lvSpeakEasy.Columns.Add("createtime", "创建时间", (lvWidth / 4), HorizontalAlignment.Center, null);
            this.lvSpeakEasy.Columns.Add("duration", "时长", (lvWidth / 9), HorizontalAlignment.Right, null);
            this.lvSpeakEasy.Columns.Add("filesize", "文件大小", (lvWidth / 6), HorizontalAlignment.Right, null);
            this.lvSpeakEasy.Columns.Add("category", "类别", (lvWidth / 5), HorizontalAlignment.Center, null);
            this.lvSpeakEasy.Groups.Clear();
            // GroupItemByCreateDate looks up these group keys. Items older than these ranges go
            // into year groups, which that method adds when first needed.
            this.lvSpeakEasy.Groups.Add("today", "今天");
            this.lvSpeakEasy.Groups.Add("yestoday", "昨天");
            this.lvSpeakEasy.Groups.Add("thisWeek", "本星期");
            this.lvSpeakEasy.Groups.Add("lastWeek", "最近一星期");
            this.lvSpeakEasy.Groups.Add("thisMonth", "本月");
            this.lvSpeakEasy.Groups.Add("lastMonth", "最近一个月");

            //VoiceMemos lvVoiceMemos init
            this.lvVoiceMemos.View = View.Details;
            this.lvVoiceMemos.Dock = DockStyle.Fill;
            this.lvVoiceMemos.ShowGroups = true;
            this.lvVoiceMemos.MultiSelect = true;
            this.lvVoiceMemos.Scrollable = true;
            // With lvWidth at 181, the VoiceMemos columns get 60, 36, 30 and 60 pixels.
            lvWidth = this.lvVoiceMemos.Width - 25;
            this.lvVoiceMemos.GridLines = false;
            this.lvVoiceMemos.FullRowSelect = true;
            this.lvVoiceMemos.MultiSelect = true;
            this.lvVoiceMemos.LabelEdit = false;
            this.lvVoiceMemos.HideSelection = false;
            this.lvVoiceMemos.ContextMenuStrip = rightClickMenu;
            this.lvVoiceMemos.DoubleClick -= new EventHandler(lvVoiceMemos_DoubleClick);
            this.lvVoiceMemos.DoubleClick += new EventHandler(lvVoiceMemos_DoubleClick);
            this.lvVoiceMemos.MouseUp += new MouseEventHandler(lvVoiceMemos_MouseUp);
            this.lvVoiceMemos.ShowItemToolTips = true;
            this.lvVoiceMemos.Columns.Clear();
            // In this column order, index 2 is the file size column, which
            // lvVoiceMemos_ColumnClick sorts by byte count.
            this.lvVoiceMemos.Columns.Add("createtime", "创建时间", (lvWidth / 3), HorizontalAlignment.Center, null);
            this.lvVoiceMemos.Columns.Add("duration", "时长", (lvWidth / 5), HorizontalAlignment.Center, null);
            this.lvVoiceMemos.Columns.Add("filesize", "文件大小", (lvWidth / 6), HorizontalAlignment.Right, null);
            this.lvVoiceMemos.Columns.Add("category", "类别", (lvWidth / 3), HorizontalAlignment.Center, null);
            this.lvVoiceMemos.Groups.Clear();
            this.lvVoiceMemos.Groups.Add("today", "今天");
            this.lvVoiceMemos.Groups.Add("yestoday", "昨天");
            this.lvVoiceMemos.Groups.Add("thisWeek", "本星期");
            this.lvVoiceMemos.Groups.Add("lastWeek", "最近一星期");
            this.lvVoiceMemos.Groups.Add("thisMonth", "本月");
            this.lvVoiceMemos.Groups.Add("lastMonth", "最近一个月");

            // The progress panel and export stay off until a download runs or a row is selected.
            this.ndLayoutContainer.InfoPanelVisible = false;
            this.btnExport.Enabled = false;
            this.nd_btn_Skip.Visible = false;
            // Unsubscribing and then subscribing keeps one handler for connect notifications,
            // which switch the controls through UpdateUI.
            this.ndMobile.ConnectEvent -= new iPhoneConnectEventHandler(ndMobile_ConnectEvent);
            this.ndMobile.ConnectEvent += new iPhoneConnectEventHandler(ndMobile_ConnectEvent);
            // Loading runs synchronously here, so the lists are filled before the wait form is
            // closed.
            this.LoadPhoneData(ndWaitForm);
            ndWaitForm.ndClose();
        }

        /// <summary>
        /// Replaces the default texts with language strings. Every lookup is by key, and a key
        /// missing from the columns, groups or menu items gives null and makes the assignment
        /// throw. It therefore depends on InitControls and InitLeftTree having built these first.
        /// </summary>
        protected override void SetInterface()
        {
            base.SetInterface();
            this.btn_exit.ndText = this.ndResource.Language.GetString("Common.Button.Exit");
            this.btnExport.ndText = this.ndResource.Language.GetString("Common.Button.SaveLocal");
            this.btnReSelect.Text = this.ndResource.Language.GetString("Common.Button.ReSelect");
            this.btnSelectNone.Text = this.ndResource.Language.GetString("Common.Button.SelectNone");
            this.btnSelectAll.Text = this.ndResource.Language.GetString("Common.Button.SelectAll");

            // Column headers are found by the keys given in InitControls, whatever their position.
            this.lvVoiceMemos.Columns["createtime"].Text = this.ndResource.Language.GetString("Record.Columns.CreateTime");
            this.lvVoiceMemos.Columns["duration"].Text = this.ndResource.Language.GetString("Record.Columns.Duration");
            this.lvVoiceMemos.Columns["filesize"].Text = this.ndResource.Language.GetString("Record.Columns.FileSize");
            this.lvVoiceMemos.Columns["category"].Text = this.ndResource.Language.GetString("Record.Columns.Category");

            this.lvSpeakEasy.Columns["name"].Text = this.ndResource.Language.GetString("Record.Columns.Name");
            this.lvSpeakEasy.Columns["filesize"].Text = this.ndResource.Language.GetString("Record.Columns.FileSize");
            this.lvSpeakEasy.Columns["createtime"].Text = this.ndResource.Language.GetString("Record.Columns.CreateTime");
            this.lvSpeakEasy.Columns["duration"].Text = this.ndResource.Language.GetString("Record.Columns.Duration");
            this.lvSpeakEasy.Columns["category"].Text = this.ndResource.Language.GetString("Record.Columns.Category");

            this.lvVoiceMemos.Groups["today"].Header = this.ndResource.Language.GetString("Record.Groups.Today"); ;//"今天";
            this.lvVoiceMemos.Groups["yestoday"].Header = this.ndResource.Language.GetString("Record.Groups.Yestoday");//"昨天";
            this.lvVoiceMemos.Groups["thisWeek"].Header = this.ndResource.Language.GetString("Record.Groups.ThisWeek");//"本星期";
            this.lvVoiceMemos.Groups["lastWeek"].Header = this.ndResource.Language.GetString("Record.Groups.LastWeek");//"最近一星期";
            this.lvVoiceMemos.Groups["thisMonth"].Header = this.ndResource.Language.GetString("Record.Groups.ThisMonth");//"本月";
            this.lvVoiceMemos.Groups["lastMonth"].Header = this.ndResource.Language.GetString("Record.Groups.LastMonth");//"最近一个月";

            // Both lists use the same group keys and language strings. Year groups added later are
            // not covered here.
            this.lvSpeakEasy.Groups["today"].Header = this.ndResource.Language.GetString("Record.Groups.Today");
            this.lvSpeakEasy.Groups["yestoday"].Header = this.ndResource.Language.GetString("Record.Groups.Yestoday");
            this.lvSpeakEasy.Groups["thisWeek"].Header = this.ndResource.Language.GetString("Record.Groups.ThisWeek");
            this.lvSpeakEasy.Groups["lastWeek"].Header = this.ndResource.Language.GetString("Record.Groups.LastWeek");
            this.lvSpeakEasy.Groups["thisMonth"].Header = this.ndResource.Language.GetString("Record.Groups.ThisMonth");
            this.lvSpeakEasy.Groups["lastMonth"].Header = this.ndResource.Language.GetString("Record.Groups.LastMonth");

            // The node keys come from InitLeftTree.
            this.ndLeftTree.Nodes["Recorder"].Text = this.ndResource.Language.GetString("Record.TreeNode.Root");
            // The two child nodes are reached through the ChildNodes of the root node, under the
            // keys InitLeftTree gave them.
            this.ndLeftTree.Nodes["Recorder"].ChildNodes["VoiceMemos"].Text = this.ndResource.Language.GetString("Record.TreeNode.VoiceMemos");
            this.ndLeftTree.Nodes["Recorder"].ChildNodes["SpeakEasy"].Text = this.ndResource.Language.GetString("Record.TreeNode.SpeakEasy");

            this.rightClickMenu.Items["export"].Text = this.ndResource.Language.GetString("Common.Button.SaveLocal");
            this.rightClickMenu.Items["delete"].Text = this.ndResource.Language.GetString("Common.Button.Del");
            this.rightClickMenu.Items["selectAll"].Text = this.ndResource.Language.GetString("Common.Button.SelectAll");
            this.rightClickMenu.Items["selectNone"].Text = this.ndResource.Language.GetString("Common.Button.SelectNone");
            this.rightClickMenu.Items["reverseSelect"].Text = this.ndResource.Language.GetString("Common.Button.ReSelect");

            this.Text = this.ndResource.Language.GetString("Record.Text");
        }

        /// <summary>
        /// Only an Attached message enables the controls. Any other notification disables the tree,
        /// both lists and export.
        /// </summary>
        private void ndMobile_ConnectEvent(object sender, NotificationMessage args)
        {
            if (args.Message == ConnectNotificationMessage.Attached)
            {
                this.UpdateUI(true);
            }
            else
            {
                this.UpdateUI(false);
            }
        }

        /// <summary>
        /// Delegate with no parameters, used to run a method again on the UI thread through Invoke.
        /// </summary>
        public delegate void ThreadInvoke();

        /// <summary>
        /// Enables or disables everything the user could act on. ExportRecordingFile calls it with
        /// false before downloading and with true after.
        /// </summary>
        private void UpdateUI(bool isConnected)
        {
            ThreadInvoke tInvoker = null;
            // The connect event may come from another thread, so the method calls itself again
            // through Invoke, which waits until the UI thread has run it.
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        this.UpdateUI(isConnected);
                    });
                this.Invoke(tInvoker);
                return;
            }

            // Enabling export here does not look at the selection. The next MouseUp or select
            // button sets it again from the selection.
            this.ndLeftTree.Enabled = isConnected;
            this.lvSpeakEasy.Enabled = isConnected;
            this.lvVoiceMemos.Enabled = isConnected;
            this.btnExport.Enabled = isConnected;
        }

        /// <summary>
        /// 左侧面板上的业务项
        /// </summary>
        private void InitLeftTree()
        {
            // Builds one root node with the two recorder sources as children. The Tag of each
            // child is the string ndLeftTree_SelectedIndexChanged switches on, and ImageIndex
            // picks its icon from leftTreeImageList.
            this.ndLeftTree.ImageList = leftTreeImageList;
            this.ndLeftTree.SuspendRefreshUI = true;
            this.ndLeftTree.Nodes.Clear();
            ndTreeNode Recorder = new ndTreeNode("Recorder", "Recorder", true);
            //VoiceMemos
            ndTreeNode ndVoiceMemos = new ndTreeNode("VoiceMemos", "VoiceMemos");
            // The Tag must match the case label in ndLeftTree_SelectedIndexChanged. A tag with no
            // matching case shows both lists and sets the type to Non.
            ndVoiceMemos.Tag = "VoiceMemos";
            ndVoiceMemos.ImageIndex = 0;
            Recorder.ChildNodes.Add(ndVoiceMemos);

            //Speakeasy
            ndTreeNode ndSpeakEasy = new ndTreeNode("SpeakEasy", "SpeakEasy");
            ndSpeakEasy.Tag = "SpeakEasy";
            ndSpeakEasy.ImageIndex = 1;
            Recorder.ChildNodes.Add(ndSpeakEasy);
            this.ndLeftTree.Nodes.Add(Recorder);
            this.ndLeftTree.SuspendRefreshUI = false;
            ((RadioButton)this.ndLeftTree.Nodes["VoiceMemos"]).Checked = true;
        }

        /// <summary>
        /// Acts only on a node that has a Tag and ends up checked. InitLeftTree gives Tags to the
        /// two source nodes.
        /// </summary>
        private void ndLeftTree_SelectedIndexChanged(object sender, ndTreeView_SelectedIndexChanged_EventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            if (e.Node.Tag != null)
            {
                if (((RadioButton)e.Node).Checked)
                {
                    switch (e.Node.Tag.ToString())
                    {
                        case "VoiceMemos":
                            lvVoiceMemos.Visible = true;
                            // Only one list is visible at a time, and the visible one fills
                            // Panel2.
                            lvVoiceMemos.Dock = DockStyle.Fill;
                            lvSpeakEasy.Visible = false;
                            // The type is set before populating because the export, delete,
                            // double-click and select actions all branch on it.
                            currentSelectRecorderType = RecorderType.VoiceMemos;
                            // Rebuilds the list from the voiceMemos already in memory. Nothing is
                            // read from the phone again.
                            this.PopulateVoiceMemos2ListView();
                            break;
                        case "SpeakEasy":

                            lvVoiceMemos.Visible = false;
                            lvSpeakEasy.Visible = true;
                            lvSpeakEasy.Dock = DockStyle.Fill;
                            currentSelectRecorderType = RecorderType.SpeakEasy;
                            this.PopulateSpeakEasy2ListView();
                            break;
                        // Any other tag leaves both lists visible and the type Non, and
                        // GetCurrentListView then returns lvVoiceMemos.
                        default:
                            lvVoiceMemos.Visible = true;
                            lvSpeakEasy.Visible = true;
                            currentSelectRecorderType = RecorderType.Non;
                            break;
                    }

                    // The list just shown may still hold a selection, but export starts disabled
                    // until the next MouseUp or select action.
                    this.btnExport.Enabled = false;
                }
            }
        }
        /// <summary>
        /// 将声音备忘录填充到列表上
        /// </summary>
        private void PopulateVoiceMemos2ListView()
        {
            // A null list, meaning the database was not read, leaves the view as it was and
            // reports a count of 0.
            if (voiceMemos != null)
            {
                this.lvVoiceMemos.SuspendLayout();
                // The list is disabled and its layout suspended while the items are rebuilt, then
                // both are restored at the end.
                this.lvVoiceMemos.Enabled = false;

                // Each group's item collection is cleared along with Items, so no group keeps rows
                // from the last fill.
                for (int i = 0; i < this.lvVoiceMemos.Groups.Count; i++)
                {
                    this.lvVoiceMemos.Groups[i].Items.Clear();
                }
                this.lvVoiceMemos.Items.Clear();

                foreach (VoiceMemos voiceMemo in voiceMemos)
                {
                    // Convert.ToInt32 rounds halves to even. A Duration of 0.5 gives 0 and the row
                    // is tinted, while 1.5 gives 2.
                    var len = Convert.ToInt32(voiceMemo.Duration);
                    // The cells follow the column order from InitControls: creation time,
                    // formatted duration, file size text and the text from GetLabelText.
                    ListViewItem item = new ListViewItem(new string[] { voiceMemo.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"), FormatTimeLen(len),voiceMemo.FileSize,voiceMemo.GetLabelText()});
                    // The entity is stored in Tag. Export, delete, double-click and the size sort
                    // all read it back from there.
                    item.Tag = voiceMemo;
                    // Rows of zero length get tipColor and a tooltip. Export counts and skips
                    // them, and double-click refuses to play them.
                    if (len == 0)
                    {
                        item.BackColor = this.tipColor;
                        item.ToolTipText = this.ndResource.Language.GetString("Record.Message.ToolTip");
                    }

                    // The group is chosen from the creation date and set before the item is added.
                    GroupItemByCreateDate(voiceMemo.CreateDate, this.lvVoiceMemos, ref item);
                    this.lvVoiceMemos.Items.Add(item);
                }

                this.lvVoiceMemos.Enabled = true;
                this.lvVoiceMemos.ResumeLayout();
            }

            this.ShowCounterText(voiceMemos == null ? 0 : voiceMemos.Count);
        }
        /// <summary>
        /// 将SpeakEasy填充到列表上
        /// </summary>
        private void PopulateSpeakEasy2ListView()
        {
            // Same rebuild as the VoiceMemos list, but over speakEasys, which may hold rows from
            // both the PXL and the IPA database.
            if (speakEasys != null)
            {
                this.lvSpeakEasy.SuspendLayout();
                this.lvSpeakEasy.Enabled = false;

                for (int i = 0; i < this.lvSpeakEasy.Groups.Count; i++)
                {
                    this.lvSpeakEasy.Groups[i].Items.Clear();
                }
                this.lvSpeakEasy.Items.Clear();

                foreach (SpeakEasy speakEasy in speakEasys)
                {
                    // Length is rounded half away from zero, so 0.5 seconds becomes 1 and is not
                    // tinted, while 0.4 becomes 0 and is. btnExport_Click skips rows using the
                    // same rounding.
                    var len = Convert.ToInt32(Math.Round(speakEasy.Length, MidpointRounding.AwayFromZero));
                    // Five cells to match the SpeakEasy columns: title, creation time, duration,
                    // size text and category.
                    ListViewItem item = new ListViewItem(new string[] {speakEasy.Title, speakEasy.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"), FormatTimeLen(len), speakEasy.Size,speakEasy.Category});
                    item.Tag = speakEasy;
                    if (len == 0)
                    {
                        item.BackColor = this.tipColor;
                        item.ToolTipText = this.ndResource.Language.GetString("Record.Message.ToolTip");
                    }

                    GroupItemByCreateDate(speakEasy.CreateDate, this.lvSpeakEasy, ref item);
                    this.lvSpeakEasy.Items.Add(item);
                }

                this.lvSpeakEasy.Enabled = true;
                this.lvSpeakEasy.ResumeLayout();
            }

            this.ShowCounterText(speakEasys == null ? 0 : speakEasys.Count);
        }
        /// <summary>
        /// 从手机中加载数据
        /// </summary>
        /// <param name="frmWait"></param>
        private void LoadPhoneData(ndWaitForm frmWait)
        {
            // Phones whose VersionNumber is below 200 load nothing. recorderType becomes Non and
            // both lists stay empty.
            if (this.ndMobile.VersionNumber < 200)
            {
                recorderType = RecorderType.Non;
                return;
            }

            // Any failure ends loading, keeping whatever was read before it, and is told.
            try
            {
                // The recordings temp folder also receives the audition downloads, so it is
                // created here even when no database is found.
                if (!Directory.Exists(this.recordingFilesPCTempDirectory))
                {
                    Directory.CreateDirectory(this.recordingFilesPCTempDirectory);
                }

                // Each source goes through the same steps: check that the database exists on the
                // phone, delete any old local copy, download a fresh one, then parse it. If the
                // download fails, that source's flag is not set.
                if (ndMobile.Exists(ndMobile.CommonPath.VoiceMemos_DB))
                {
                    frmWait.SetStatusText(this.ndResource.Language.GetString("Record.Message.LoadVoiceMemos"));
                    // The old copy is removed before downloading, so the file parsed afterwards is
                    // the one just fetched.
                    if (File.Exists(this.voiceMemosdbPCTempPath))
                    {
                        File.Delete(this.voiceMemosdbPCTempPath);
                    }

                    if (ndMobile.DownFromPhone(ndMobile.CommonPath.VoiceMemos_DB, this.voiceMemosdbPCTempPath))
                    {
                        // GetVoiceMemosDataFromDB shows its own parsing errors and returns
                        // normally, so the flag below is set even when parsing failed.
                        this.GetVoiceMemosDataFromDB();
                        //success
                        recorderType = RecorderType.VoiceMemos;
                    }
                }

                if (this.ndMobile.Exists(ndMobile.CommonPath.Pxl_SpeakEasy_DB))
                {
                    frmWait.SetStatusText(this.ndResource.Language.GetString("Record.Message.LoadSpeakEasy"));
                    if (File.Exists(this.speakEasyPXLdbPCTempPath))
                    {
                        File.Delete(this.speakEasyPXLdbPCTempPath);
                    }

                    if (ndMobile.DownFromPhone(ndMobile.CommonPath.Pxl_SpeakEasy_DB, this.speakEasyPXLdbPCTempPath))
                    {
                        // Rows are appended to speakEasys, which the IPA source below shares, and
                        // each row records which install it came from.
                        this.GetSpeakEasyDataFromDB(SpeakEasy.InstallType.PXL);
                        //success
                        recorderType |= RecorderType.SpeakEasy;
                    }
                }

                // IsSpeakEasyInstalledByIPA also stores the phone paths used for this download and
                // for writing the database back later.
                if (this.IsSpeakEasyInstalledByIPA())
                {
                    frmWait.SetStatusText(this.ndResource.Language.GetString("Record.Message.LoadSpeakEasy"));
                    if (File.Exists(this.speakEasyIPAdbPCTempPath))
                    {
                        File.Delete(this.speakEasyIPAdbPCTempPath);
                    }

                    if (ndMobile.DownFromPhone(this.ipaDbPhonePath, this.speakEasyIPAdbPCTempPath))
                    {
                        this.GetSpeakEasyDataFromDB(SpeakEasy.InstallType.IPA);
                        //success
                        recorderType |= RecorderType.SpeakEasy;
                    }
                }

                // Flags combine by OR. VoiceMemos is 1 and SpeakEasy is 2, so when both load the
                // value is 3, and because the VoiceMemos bit is set that list is shown first.
                if ((recorderType & RecorderType.VoiceMemos) == RecorderType.VoiceMemos || recorderType == RecorderType.InstalledTwo)
                {
                    this.currentSelectRecorderType = RecorderType.VoiceMemos;
                    this.PopulateVoiceMemos2ListView();
                }
                else if (recorderType == RecorderType.SpeakEasy)
                {
                    // When only SpeakEasy loaded, the SpeakEasy tree node is checked and the
                    // VoiceMemos list is not filled.
                    this.currentSelectRecorderType = RecorderType.VoiceMemos;
                    ((RadioButton)this.ndLeftTree.Nodes["SpeakEasy"]).Checked = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 判断是否安装了IPA的speakeasy
        /// </summary>
        /// <returns></returns>
        private bool IsSpeakEasyInstalledByIPA()
        {
            // Looks through every folder under IPA_Folder for Documents/speakeasydb.sql and stops
            // at the first folder that has it.
            string[] phoneAllEntries = ndMobile.GetDirectories(ndMobile.CommonPath.IPA_Folder);
            string tempPath = string.Empty;
            foreach (var phoneEntry in phoneAllEntries)
            {
                tempPath = ndMobile.CommonPath.IPA_Folder + phoneEntry + "/Documents/speakeasydb.sql";
                if (ndMobile.Exists(tempPath))
                {
                    // Both fields are set together and kept on the form. Once a database has been
                    // found, later calls return true even without a new match.
                    this.speakEasyIPAPhoneDirectory = ndMobile.CommonPath.IPA_Folder + phoneEntry + "/Documents/";
                    this.ipaDbPhonePath = this.speakEasyIPAPhoneDirectory + "/speakeasydb.sql";
                    break;
                }
            }

            // The result depends only on whether ipaDbPhonePath has been set.
            if (this.ipaDbPhonePath != string.Empty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a title not handed out before and records it in speakTitlesDict. If "Memo" is
        /// already taken, the loop tries "Memo(1)", then "Memo(2)" and so on until one is free. A
        /// null title gives an empty string and is not recorded.
        /// </summary>
        private string GetUniqueSpeakEasyTitle(string title)
        {
            if (title == null)
            {
                return string.Empty;
            }

            if (!this.speakTitlesDict.ContainsKey(title))
            {
                this.speakTitlesDict.Add(title, string.Empty);
                return title;
            }

            int index = 1;
            string uniqueName = null;
            //避免重名
            do
            {
                // index++ uses the current value and then adds one, so the first candidate tried
                // is "(1)".
                uniqueName = string.Format(title + "({0})", index++);
            } while (speakTitlesDict.ContainsKey(uniqueName));

            this.speakTitlesDict.Add(uniqueName, string.Empty);
            return uniqueName;
        }
        /// <summary>
        /// 设置语音备忘录的标签文本
        /// </summary>
        /// <param name="memos"></param>
        private void SetLabelPresetTextValue(ref VoiceMemos memos)
        {
            // Presets 1 to 6 map to language strings, and every other value, 0 included, gives an
            // empty text.
            switch (memos.LabelPreset)
            {
                case 1:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Podcast");
                    break;
                case 2:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Interview");
                    break;
                case 3:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Lecture");
                    break;
                case 4:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Idea");
                    break;
                case 5:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Meeting");
                    break;
                case 6:
                    memos.LabelPresetText = this.ndResource.Language.GetString("Record.VoiceMemo.Memos");
                    break;
                default:
                    memos.LabelPresetText = string.Empty;
                    break;
            }
        }
        /// <summary>
        /// 获取SpeakEasy数据，以备显示用
        /// </summary>
        private void GetSpeakEasyDataFromDB(SpeakEasy.InstallType currentInstalledType)
        {
            //data in sql in iPhone
            //pk = int 
            //title = text 
            //audioFileName = text 
            //size = text
            //category = text 
            //comments = text 
            //length = real 
            //playCount = int 
            //createdDate = timestamp 
            //location = int 
            //image = blob 
            string sql = "Select pk,title, audioFileName, size, category, comments, length, playCount, createdDate, location, image";
            // Leaves out rows whose title is empty, and NULL titles as well, since NULL <> '' is
            // not true in SQL. The remaining rows come back newest first.
            sql += " from recordings";
            sql += " where title<>'' order by createdDate desc";
            IDataReader reader = null;
            string msg = string.Empty;

            SQLiteConnection conn = null;
            try
            {
                // The connection string is kept in a field for each install type, and
                // DeleteRecordDataInDB later reopens the same local copy through it.
                if (currentInstalledType == SpeakEasy.InstallType.PXL)
                {
                    this.speakEasyPXLConnectionStr = "Data Source=" + this.speakEasyPXLdbPCTempPath + ";Version=3";
                    conn = new SQLiteConnection(this.speakEasyPXLConnectionStr);
                }
                else
                {
                    this.speakEasyIPAConnectionStr = "Data Source=" + this.speakEasyIPAdbPCTempPath + ";Version=3";
                    conn = new SQLiteConnection(this.speakEasyIPAConnectionStr);
                }

                // A newly built connection starts closed, so this opens it.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // ExecuteReader gives null when it fails and puts the reason in msg, which the
                // else branch shows.
                reader = SQLiteClass.ExecuteReader(sql, conn, ref msg);
                if (reader != null)
                {
                    // The list is created only once and is not cleared here, so PXL and IPA rows
                    // build up in it in the order of the calls. Each block is newest first on its
                    // own.
                    if (this.speakEasys == null)
                    {
                        this.speakEasys = new List<SpeakEasy>();
                    }
                    while (reader.Read())
                    {
                        SpeakEasy speakEasy = new SpeakEasy();

                        // The DBConvert helpers take the raw column value. Text columns are read
                        // with "as", which gives null for NULL.
                        speakEasy.Pk = SDK.Utility.Common.DBConvertToInt32(reader["pk"]);
                        speakEasy.Title = reader["title"] as string;
                        speakEasy.AudioFileName = reader["audioFileName"] as string;
                        speakEasy.Size = reader["size"] as string;
                        speakEasy.Category = reader["category"] as string;
                        speakEasy.Comments = reader["comments"] as string;
                        speakEasy.Length = SDK.Utility.Common.DBConvertToDouble(reader["length"]);
                        speakEasy.PlayCount = SDK.Utility.Common.DBConvertToInt32(reader["playCount"]);

                        // Column 8 in the select list is createdDate. Its double value is
                        // formatted with f0, which rounds it to a whole number, then converted to
                        // long and passed to GetPcTime together with the base time parsed on this
                        // line.
                        speakEasy.CreateDate = SDK.Utility.Common.GetPcTime(Convert.ToInt64(reader.GetDouble(8).ToString("f0")), DateTime.Parse("1970-01-01 08:00:00"));

                        speakEasy.Location = SDK.Utility.Common.DBConvertToInt32(reader["location"]);
                        // The image column is selected but the value is not kept.
                        speakEasy.Image = null;

                        // Each audio file lives in the install's folder, named by audioFileName
                        // plus .caf. For PXL that folder is the common SpeakEasy folder on the
                        // phone, and for IPA it is the Documents folder found earlier.
                        speakEasy.Path = (currentInstalledType == SpeakEasy.InstallType.PXL ? this.ndMobile.CommonPath.Pxl_SpeakEasy_Folder : speakEasyIPAPhoneDirectory) + speakEasy.AudioFileName + ".caf";
                        speakEasy.CurrentInstallType = currentInstalledType;
                        speakEasys.Add(speakEasy);
                    }
                }
                else
                {
                    // The database could not be read; msg holds why.
                    MessageBox.Show(msg, this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The reader and the connection are closed in finally, so they are closed after a
                // failure as well as after success.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
        /// <summary>
        /// 获取声音备忘录数据，以备显示用
        /// </summary>
        private void GetVoiceMemosDataFromDB()
        {
            //data in sql in iPhone
            //Z_PK=int primary key
            //ZCUSTOMLABEL = text
            //ZDURATION = double
            //ZLABELPRESET = int
            //ZPATH = text
            string sql = "Select Z_PK, ZLABELPRESET, ZDURATION, ZPATH, ZCUSTOMLABEL";
            // Every row of ZRECORDING is read, and the filtering happens in code below.
            sql += " from ZRECORDING";
            IDataReader reader = null;
            string msg = string.Empty;

            SQLiteConnection conn = null;
            try
            {
                this.voiceMemosConnectionStr = "Data Source=" + this.voiceMemosdbPCTempPath + ";Version=3";
                conn = new SQLiteConnection(this.voiceMemosConnectionStr);
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                reader = SQLiteClass.ExecuteReader(sql, conn, ref msg);
                if (reader != null)
                {
                    // The list is replaced on each call, unlike speakEasys, which is only added
                    // to.
                    this.voiceMemos = new List<VoiceMemos>();
                    while (reader.Read())
                    {
                        VoiceMemos memo = new VoiceMemos();
                        memo.Pk = SDK.Utility.Common.DBConvertToInt32(reader["Z_PK"]);
                        memo.LabelPreset = SDK.Utility.Common.DBConvertToInt32(reader["ZLABELPRESET"]);
                        memo.Duration = SDK.Utility.Common.DBConvertToDouble(reader["ZDURATION"]);
                        memo.Path = reader["ZPATH"] as string;
                        memo.CustomLabel = reader["ZCUSTOMLABEL"] as string;
                        // One size request goes to the phone for each row. FormatFileSize turns
                        // the result into display text, which the size sort later parses back into
                        // a number.
                        memo.FileSize = SDK.Utility.Common.FormatFileSize(ndMobile.FileSize(memo.Path));
                        this.SetLabelPresetTextValue(ref memo);
                        // Rows whose Duration is exactly -1 are dropped. Rows of zero length are
                        // kept and shown tinted.
                        if (memo.Duration != -1)
                        {
                            this.voiceMemos.Add(memo);
                        }
                    }
                }

                // Comparing p2 with p1 sorts the newest entries first.
                this.voiceMemos.Sort(delegate(VoiceMemos p1, VoiceMemos p2)
                {
                    return p2.CreateDate.CompareTo(p1.CreateDate);
                });
            }
            catch (Exception ex)
            {
                // Where the database could not be read, the list is still null here and msg
                // holds why.
                MessageBox.Show(string.IsNullOrEmpty(msg) ? ex.Message : msg, this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
        /// <summary>
        /// 把ListView里语音分组
        /// </summary>
        /// <param name="createTime">文件的创建时间</param>
        /// <param name="ownerListView">要分组的listview</param>
        /// <param name="item">要分组的行</param>
        private void GroupItemByCreateDate(DateTime createTime, ListView ownerListView, ref ListViewItem item)
        {
            // Both sides use Date, so totalDays is a whole number of calendar days back. A date in
            // the future gives a negative value and falls into today.
            TimeSpan ts = DateTime.Now.Date.Subtract(createTime.Date);
            // With today a Wednesday, GetWeekDayIndex is 3. Then 0 days back is today, 1 is
            // yesterday, 2 is this week, 3 to 9 are last week, and anything older falls through to
            // the month tests.
            double totalDays = ts.TotalDays;
            //今天/昨天/本周/最近一周/本月/最近一个月
            if (totalDays < 1)
            {
                item.Group = ownerListView.Groups["today"];
            }
            else if (totalDays < 2)
            {
                item.Group = ownerListView.Groups["yestoday"];
            }
            else if (totalDays < GetWeekDayIndex())
            {
                item.Group = ownerListView.Groups["thisWeek"];
            }
            else if (totalDays < 7 + GetWeekDayIndex())
            {
                item.Group = ownerListView.Groups["lastWeek"];
            }
            else if (createTime.Year == DateTime.Now.Year && createTime.Month == DateTime.Now.Month)
            {
                item.Group = ownerListView.Groups["thisMonth"];
            }
            else if (createTime.Year == DateTime.Now.Year && createTime.Month + 1 == DateTime.Now.Month)
            {
                // Last month is matched only within the same year, by month number plus one, so
                // December items seen in January go to a year group.
                item.Group = ownerListView.Groups["lastMonth"];
            }
            else
            {
                // Year groups are created when first needed, with the year as both key and header.
                // SetInterface does not translate them, and they remain when the list is rebuilt,
                // since only their items are cleared.
                if (ownerListView.Groups[createTime.Year.ToString()] == null)
                {
                    ownerListView.Groups.Add(createTime.Year.ToString(), createTime.Year.ToString());
                }
                item.Group = ownerListView.Groups[createTime.Year.ToString()];
            }
        }
        /// <summary>
        /// 获取今天是星期几
        /// </summary>
        /// <returns></returns>
        private int GetWeekDayIndex()
        {
            // Monday counts as 1 and Sunday as 7, so the week runs from Monday to Sunday.
            int index = 0;
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    index = 1;
                    break;
                case DayOfWeek.Tuesday:
                    index = 2;
                    break;
                case DayOfWeek.Wednesday:
                    index = 3;
                    break;
                case DayOfWeek.Thursday:
                    index = 4;
                    break;
                case DayOfWeek.Friday:
                    index = 5;
                    break;
                case DayOfWeek.Saturday:
                    index = 6;
                    break;
                case DayOfWeek.Sunday:
                    index = 7;
                    break;
                default:
                    break;
            }

            return index;
        }
        /// <summary>
        /// 格式化录音时长
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        private string FormatTimeLen(int len)
        {
            // Negative lengths show as zero.
            if (len < 0)
            {
                return "00:00:00";
            }

            // For 3725 seconds this gives 5 seconds, 2 minutes and 1 hour, which prints as
            // "01:02:05".
            int seconds = len % 60;
            int mins = (len / 60) % 60;
            int hours = len / 3600;
            TimeSpan ts = new TimeSpan(hours, mins, seconds);
            // Hours is the hour within a day, so a length of 25 hours, 90000 seconds, prints as
            // 01:00:00.
            return ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }
        /// <summary>
        /// 获取选择的listView
        /// </summary>
        /// <returns></returns>
        private ListView GetCurrentListView()
        {
            // Any type other than SpeakEasy, Non included, gives lvVoiceMemos.
            return this.currentSelectRecorderType == RecorderType.SpeakEasy ? this.lvSpeakEasy : this.lvVoiceMemos;
        }
        /// <summary>
        /// 显示记录数
        /// </summary>
        private void ShowCounterText(int counter)
        {
            // The count goes into the right-hand status text through a language format string.
            this.ndLayoutContainer.ndStatusRight = string.Format(this.ndResource.Language.GetString("Record.Message.ItemsCount"), counter);
        }
        /// <summary>
        /// 下载文件后试听
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        private void Audition<T>(T item)
        {
            // Downloads the chosen recording to the temp folder and opens it with the program the
            // system links to its file extension. It runs only while the phone is connected, and
            // the generic item is cast to the entity type that currentSelectRecorderType names.
            if (this.currentSelectRecorderType == RecorderType.VoiceMemos)
            {
                VoiceMemos memos = item as VoiceMemos;
                if (memos != null)
                {
                    if (this.ndMobile != null && this.ndMobile.IsConnected)
                    {
                        //先将文件下载到临时文件夹
                        string tempRecordPath = this.recordingFilesPCTempDirectory + Guid.NewGuid().ToString() + ".m4a";
                        // Each play gets a new GUID name, so a file from an earlier play that may
                        // still be open does not block it. Progress goes through
                        // OnSingleFileDownLoading, and OnSingleFileCompleted hides the panel.
                        if (ndMobile.DownFromPhone(memos.Path, tempRecordPath, this.OnSingleFileDownLoading, this.OnSingleFileCompleted))
                        {
                            try
                            {
                                // Process.Start with a file path opens the file through the shell,
                                // and any failure to start is ignored.
                                System.Diagnostics.Process.Start(tempRecordPath);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // When the download fails, the progress panel is hidden here.
                            this.HideProgressInfo();
                            return;
                        }
                    }
                }
            }
            else if (this.currentSelectRecorderType == RecorderType.SpeakEasy)
            {
                SpeakEasy speakEasy = item as SpeakEasy;
                if (speakEasy != null)
                {
                    if (this.ndMobile != null && this.ndMobile.IsConnected)
                    {
                        //先将文件下载到临时文件夹
                        string tempRecordPath = this.recordingFilesPCTempDirectory + Guid.NewGuid().ToString() + ".caf";
                        // SpeakEasy audio on the phone is stored as .caf, so the temp copy keeps
                        // that extension.
                        if (ndMobile.DownFromPhone(speakEasy.Path, tempRecordPath, this.OnSingleFileDownLoading, this.OnSingleFileCompleted))
                        {
                            try
                            {
                                System.Diagnostics.Process.Start(tempRecordPath);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            this.HideProgressInfo();
                        }
                    }
                }
            }
        }

        /// <summary>  
        /// 显示进度条   
        /// </summary>  
        private void ShowProgressInfo()
        {
            ThreadInvoke tInvoker = null;
            // Calls itself again on the UI thread when it is reached from a transfer callback.
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        this.ShowProgressInfo();
                    });
                this.Invoke(tInvoker);
                return;
            }

            this.nd_btn_Cancel.Visible = true;
            this.lblState.Text = string.Empty;
            this.ndProgressBar.Value = 0;
            // Clearing Tag drops any cancel request left over from an earlier transfer, since
            // OnSingleFileDownLoading treats any Tag that is not null as a cancel.
            this.nd_btn_Cancel.Tag = null;
            this.ndLayoutContainer.ndInfoTitle = this.ndResource.Language.GetString("FileManager.Label.Downloading");
            this.ndLayoutContainer.InfoPanelVisible = true;
        }

        /// <summary>  
        /// 隐藏进度条  
        /// </summary> 
        private void HideProgressInfo()
        {
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        this.HideProgressInfo();
                    });
                this.Invoke(tInvoker);
                return;
            }

            // The bar is filled, messages are pumped so it repaints, and a half-second wait keeps
            // the full bar visible before the panel closes. The UI thread is blocked for that half
            // second.
            this.ndProgressBar.Value = this.ndProgressBar.Maximum;
            Application.DoEvents();
            Thread.Sleep(500);
            this.ndLayoutContainer.InfoPanelVisible = false;
        }

        /// <summary>
        /// Progress callback for single downloads. It updates the bar and the label on the UI
        /// thread and reports cancel through the ref flag, taken from the Tag that
        /// nd_btn_Cancel_Click sets.
        /// </summary>
        private void OnSingleFileDownLoading(long total, long completed, int speed, string text, ref bool cancel)
        {
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        // The panel appears on the first progress callback, not before the
                        // download starts.
                        if (!this.ndLayoutContainer.InfoPanelVisible)
                        {
                            this.ShowProgressInfo();
                        }
                        
                        // Maximum is set again on every call from the total the transfer reports.
                        this.ndProgressBar.Maximum = total;
                        this.ndProgressBar.Value = completed;
                        this.lblState.Text = Path.GetFileName(text);
                        Application.DoEvents();
                    });
                this.Invoke(tInvoker);
            }
            else
            {
                if (!this.ndLayoutContainer.InfoPanelVisible)
                {
                    this.ShowProgressInfo();
                }
                this.ndProgressBar.Maximum = total;
                this.ndProgressBar.Value = completed;
                this.lblState.Text = Path.GetFileName(text);
                Application.DoEvents();
            }

            // One cancel click stops one transfer, because the Tag is cleared as soon as it has
            // been read.
            cancel = this.nd_btn_Cancel.Tag != null;
            if (cancel)
            {
                this.nd_btn_Cancel.Tag = null;
            }
        }

        private void OnSingleFileCompleted(DataTransferCompletedEventArgs e)
        {
            this.HideProgressInfo();
        }

        /// <summary>
        /// Progress callback for exports. It shows progress in downProcessForm under the save path
        /// of the phone file being transferred, and turns the form's skip or cancel state into the
        /// ref cancel flag.
        /// </summary>
        private void DownloadDataTransfer(long totalSize, long completeSize, int speed, string file, ref bool cancel)
        {
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        // Finding the save name means searching the loaded entities, so it is done
                        // only when file differs from currentTransferFile.
                        if (this.currentTransferFile != file)
                        {
                            this.friendlyFileName = this.GetChangedFileName(file);
                        }
                        // The form is given both the final path and the .temp path that the
                        // download actually writes.
                        this.downProcessForm.UpdateProcess(this, this.friendlyFileName, this.friendlyFileName + ".temp", totalSize, completeSize, speed);
                    });
                this.Invoke(tInvoker);
            }
            else
            {
                if (this.currentTransferFile != file)
                {
                    this.friendlyFileName = this.GetChangedFileName(file);
                }

                this.downProcessForm.UpdateProcess(this, this.friendlyFileName, this.friendlyFileName + ".temp", totalSize, completeSize, speed);
            }

            // Skip applies to one file and is reset at the end of every callback. IsCancel is left
            // as it is here.
            cancel = downProcessForm.IsSkip || this.downProcessForm.IsCancel;
            if (cancel)
            {
                // The size on the phone of a skipped or cancelled file is taken off TotalSize, so
                // the overall progress measures only the files still being downloaded.
                long temp = 0;
                this.GetSize(file, true, ref temp);
                this.downProcessForm.TotalSize = this.downProcessForm.TotalSize - temp;
            }

            this.downProcessForm.IsSkip = false;
        }
        /// <summary>
        /// 根据手机绝对路径获取PC相对路径
        /// </summary>
        /// <param name="filePathPhone"></param>
        /// <returns></returns>
        private string GetChangedFileName(string filePathPhone)
        {
            // Searches the list for the current type for an entity whose phone Path equals the
            // given path and returns its save path. If several match, the last one wins, and if
            // none does the result is an empty string.
            string saveFileName = string.Empty;
            if (this.currentSelectRecorderType == RecorderType.VoiceMemos)
            {
                foreach (VoiceMemos memos in this.voiceMemos)
                {
                    if (memos.Path == filePathPhone)
                    {
                        saveFileName = this.GetSavePath<VoiceMemos>(memos);
                    }
                }
            }
            else if (currentSelectRecorderType == RecorderType.SpeakEasy)
            {
                foreach (SpeakEasy memos in this.speakEasys)
                {
                    if (memos.Path == filePathPhone)
                    {
                        saveFileName = this.GetSavePath<SpeakEasy>(memos);
                    }
                }
            }

            return saveFileName;
        }

        /// <summary>
        /// Builds the export path from saveFolder and the entity. A SpeakEasy recording goes to
        /// saveFolder\SpeakEasy\Work\Call_yyyy-MM-dd_HH-mm-ss.caf for category Work and title Call.
        /// VoiceMemos go under a folder named by the translated VoiceMemos tree text, with a label
        /// subfolder when the label is not empty.
        /// </summary>
        private string GetSavePath<T>(T item)
        {
            string savePath = string.Empty;
            if (currentSelectRecorderType == RecorderType.SpeakEasy)
            {
                SpeakEasy speakEasy = item as SpeakEasy;
                if (speakEasy != null)
                {
                    // Category and title pass through ToFileNamePart, so separators or other
                    // invalid characters in them cannot make extra folders. A null or empty
                    // category gives an empty folder segment.
                    savePath = string.Format("{0}\\{1}\\{2}_{3}.caf", this.saveFolder + "\\SpeakEasy", ToFileNamePart(speakEasy.Category), ToFileNamePart(speakEasy.Title), speakEasy.CreateDate.ToString("yyyy-MM-dd_HH-mm-ss"));
                }
            }
            else if (currentSelectRecorderType == RecorderType.VoiceMemos)
            {
                VoiceMemos voiceMemos = item as VoiceMemos;
                if (voiceMemos != null)
                {
                    // An empty label puts the file directly in the VoiceMemos folder. Both
                    // branches change spaces in FileName to underscores before cleaning it.
                    if (voiceMemos.GetLabelText() == string.Empty)
                    {
                        savePath = string.Format("{0}\\{1}\\{2}", this.saveFolder, this.ndResource.Language.GetString("Record.TreeNode.VoiceMemos"), ToFileNamePart(voiceMemos.FileName.Replace(" ", "_")));
                    }
                    else
                    {
                        savePath = string.Format("{0}\\{1}\\{2}", this.saveFolder + "\\" + this.ndResource.Language.GetString("Record.TreeNode.VoiceMemos"), ToFileNamePart(voiceMemos.GetLabelText()), ToFileNamePart(voiceMemos.FileName.Replace(" ", "_")));
                    }
                }
            }

            return savePath;
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with an underscore, so
        /// "a/b:c" becomes "a_b_c". Null and empty names come back unchanged.
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            // Windows drops trailing dots and spaces from names, so a name made only of them has
            // its dots turned into underscores, and ".." becomes "__".
            if (name.Trim(' ', '.').Length == 0)
            {
                name = name.Replace('.', '_');
            }

            return name;
        }

        /// <summary>
        /// Downloads each phone path to the save path at the same index, asks before overwriting,
        /// and returns how many files were exported. Both lists must be the same length and in
        /// matching order. Controls are disabled during the run and enabled again at the end.
        /// </summary>
        private int ExportRecordingFile(List<string> filePhoneList, List<string> saveFilePathList)
        {
            if (this.downProcessForm == null)
            {
                this.downProcessForm = new ProgressForm(this.ndResource);
            }

            // TotalSize starts as the sum over all the phone paths. It drops for every file that
            // is declined or skipped, so the overall progress covers only what is downloaded.
            this.downProcessForm.TotalSize = GetTotalSize(filePhoneList, true);
            this.UpdateUI(false);
            Dictionary<string, string> remainFileList = new Dictionary<string, string>();
            for (int i = 0; i < filePhoneList.Count; i++)
            {
                if (!this.downProcessForm.Visible)
                {
                    this.downProcessForm.Visible = true;
                }

                bool isContinue = false;
                //指定文件下载路径
                string dirPath = Path.GetDirectoryName(saveFilePathList[i]);
                // The category or label folder in the path from GetSavePath is created before the
                // download.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                //文件已存在询问
                if (File.Exists(saveFilePathList[i]) && DialogResult.No == MessageBox.Show(string.Format(this.ndResource.Language.GetString("Record.Message.FileExisted"), Path.GetFileName(saveFilePathList[i])), this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk))
                {
                    // Answering No keeps the existing file. Its size comes off the total and its
                    // path is recorded as not exported.
                    isContinue = true;
                    long fileTempLength = 0;
                    GetSize(filePhoneList[i], true, ref fileTempLength);
                    this.downProcessForm.TotalSize = this.downProcessForm.TotalSize - fileTempLength;
                    //不覆盖
                    remainFileList.Add(saveFilePathList[i], string.Empty);
                }

                if (!isContinue)
                {
                    bool downloadResult = false;
                    //文件先下载到产品目录下*.temp
                    string filetempPath = saveFilePathList[i] + ".temp";
                    // The download goes to path.temp and is moved into place only after it
                    // succeeds, so the final name is used only for a finished file.
                    downloadResult = this.ndMobile.DownFromPhone(filePhoneList[i], filetempPath, DownloadDataTransfer, null);
                    if (downloadResult)
                    {
                        try
                        {
                            // File.Move fails when the target exists, so a file the user agreed to
                            // overwrite is deleted first. On an error the temp file goes with the
                            // skipped ones below, so it is removed and not counted as exported.
                            if (File.Exists(saveFilePathList[i]))
                            {
                                File.Delete(saveFilePathList[i]);
                            }

                            File.Move(filetempPath, saveFilePathList[i]);
                        }
                        catch
                        {
                            this.downProcessForm.HtSkipFiles[filetempPath] = saveFilePathList[i];
                        }
                    }
                }
            }

            //删除所有skip文件
            foreach (string key in downProcessForm.HtSkipFiles.Keys)
            {
                try
                {
                    // Each key in the form's skip table is taken as a temp path. Its file is
                    // deleted with errors ignored, and the final path it stands for is counted as
                    // not exported.
                    File.Delete(key);
                }
                catch
                {
                }

                // Removing ".temp" from the key gives the final path, so x\a.caf.temp becomes
                // x\a.caf.
                remainFileList.Add(key.Replace(".temp", ""), string.Empty);
            }

            this.downProcessForm.SetAllCompleted();
            //获取剩余数量
            List<string> remainFiles = new List<string>();
            // A save path counts as exported unless it was declined or skipped. With three paths
            // and one declined, two remain and 2 is returned.
            foreach (string file in saveFilePathList)
            {
                //如果不存在，剩余文件加1
                if (!remainFileList.ContainsKey(file))
                {
                    remainFiles.Add(file);
                }
            }
            //打开文件夹
            if (remainFiles.Count == 1)
            {
                // A single exported file is passed straight to OpenExplorer.
                PriviZo.SDK.Utility.Common.OpenExplorer(remainFiles[0]);
            }
            else if (remainFiles.Count > 1)
            {
                // Several files in one folder open that folder through the first file. When they
                // are spread over several folders, the root export folder for the current type is
                // opened.
                string firstDir = Path.GetDirectoryName(remainFiles[0]);
                bool isSameFolder = true;
                for (int i = 1; i < remainFiles.Count; i++)
                {
                    if (Path.GetDirectoryName(remainFiles[i]) != firstDir)
                    {
                        isSameFolder = false;
                    }
                }

                if (isSameFolder)
                {
                    PriviZo.SDK.Utility.Common.OpenExplorer(remainFiles[0]);
                }
                else
                {
                    if (this.currentSelectRecorderType == RecorderType.SpeakEasy)
                    {
                        PriviZo.SDK.Utility.Common.OpenExplorer(this.saveFolder + "\\SpeakEasy");
                    }
                    else
                    {
                        PriviZo.SDK.Utility.Common.OpenExplorer(this.saveFolder + "\\" + this.ndResource.Language.GetString("Record.TreeNode.VoiceMemos"));
                    }
                }
            }
            this.UpdateUI(true);
            // btnExport_Click reports this exported count next to the skipped count.
            return remainFiles.Count;
        }
        /// <summary>
        /// 获取文件绝对路径总size
        /// </summary>
        /// <param name="pathlist"></param>
        /// <returns></returns>
        private long GetTotalSize(List<string> pathlist, bool isiPhone)
        {
            // For phone paths, ScanDir is tried first with 30 as its last argument. If it returns
            // false, each path is sized one by one through GetSize. For PC paths, folders are
            // walked and the length of every file is added.
            long totalSize = 0;
            if (pathlist != null && pathlist.Count > 0)
            {
                if (isiPhone)
                {
                    int fileCount = 0;
                    if (!this.ndMobile.ScanDir(pathlist, ref fileCount, ref totalSize, 30))
                    {
                        foreach (string path in pathlist)
                        {
                            this.GetSize(path, true, ref totalSize);
                        }
                    }
                }
                else
                {
                    int count = 0;
                    Stack<string> folders = new Stack<string>();
                    foreach (string str in pathlist)
                    {
                        folders.Push(str);
                    }

                    string currentPath = "";
                    // A stack takes the place of recursion. Each folder taken off the stack adds
                    // its files and pushes its subfolders, and a path that is not a folder is
                    // treated as a file, so a missing path makes FileInfo.Length throw.
                    while (folders.Count > 0)
                    {
                        currentPath = folders.Pop();
                        if (Directory.Exists(currentPath))
                        {
                            DirectoryInfo di = new DirectoryInfo(currentPath);
                            foreach (FileInfo fi in di.GetFiles())
                            {
                                count++;
                                totalSize += fi.Length;
                            }

                            foreach (DirectoryInfo dr in di.GetDirectories())
                            {
                                folders.Push(dr.FullName);
                            }
                        }
                        else
                        {
                            count++;
                            FileInfo fi = new FileInfo(currentPath);
                            totalSize += fi.Length;
                        }
                    }
                }

            }

            return totalSize;
        }

        /// <summary>
        /// Adds the size of whatever is at path to size. On the phone a directory is walked
        /// recursively through its file names, while on the PC a directory adds only the files
        /// directly inside it. A disconnected phone or a missing path adds nothing.
        /// </summary>
        private void GetSize(string path, bool isiPhone, ref long size)
        {
            if (isiPhone)
            {
                if (this.ndMobile != null && this.ndMobile.IsConnected)
                {
                    if (this.ndMobile.Exists(path))
                    {
                        if (this.ndMobile.IsDirectory(path))
                        {
                            var files = this.ndMobile.GetFiles(path);
                            foreach (var file in files)
                            {
                                // Child paths on the phone are joined with a forward slash.
                                this.GetSize(path + "/" + file, true, ref size);
                            }
                        }
                        else
                        {
                            size = size + ndMobile.FileSize(path);
                        }
                    }
                }
            }
            else
            {
                if (File.Exists(path) || Directory.Exists(path))
                {
                    if (Directory.Exists(path))
                    {
                        foreach (var file in Directory.GetFiles(path))
                        {
                            this.GetSize(file, false, ref size);
                        }
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(path);
                        size = size + fi.Length;
                    }
                }
            }
        }

        /// <summary>
        /// 删除选定记录
        /// </summary>
        private void DeleteRecord()
        {
            // Asks once for confirmation, then collects the entities stored on the selected rows
            // of the current list and passes them to the delete method for that type.
            if (DialogResult.Yes == MessageBox.Show(ndResource.Language.GetString("Common.Message.DeleteConfirm"), ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                if (this.currentSelectRecorderType == RecorderType.VoiceMemos)
                {
                    List<VoiceMemos> memos = new List<VoiceMemos>();
                    foreach (ListViewItem item in this.lvVoiceMemos.SelectedItems)
                    {
                        VoiceMemos covMemo = item.Tag as VoiceMemos;
                        if (covMemo != null)
                        {
                            memos.Add(covMemo);
                        }
                    }
                    this.DeleteVoiceMemos(memos);
                }
                else if (this.currentSelectRecorderType == RecorderType.SpeakEasy)
                {
                    List<SpeakEasy> speaks = new List<SpeakEasy>();
                    foreach (ListViewItem item in lvSpeakEasy.SelectedItems)
                    {
                        SpeakEasy speakEasy = item.Tag as SpeakEasy;
                        if (speakEasy != null)
                        {
                            speaks.Add(speakEasy);
                        }
                    }
                    DeleteSpeakEasy(speaks);
                }
            }
        }

        /// <summary>
        /// 删除选中的语音备忘录
        /// </summary>
        /// <param name="voiceMemos"></param>
        private void DeleteVoiceMemos(List<VoiceMemos> voiceMemos)
        {
            // Works only with a connected phone; otherwise nothing is removed.
            if (this.ndMobile != null && this.ndMobile.IsConnected)
            {
                List<int> pks = new List<int>();
                foreach (VoiceMemos voiceMemo in voiceMemos)
                {
                    // Each entity leaves the in-memory list and has its audio file deleted on the
                    // phone before any database change.
                    this.voiceMemos.Remove(voiceMemo);
                    if (this.ndMobile.Exists(voiceMemo.Path))
                    {
                        this.ndMobile.DeleteFile(voiceMemo.Path);
                    }
                    pks.Add(voiceMemo.Pk);
                }

                // The && chain runs in order and stops at the first false: delete the rows from
                // the local database copy, copy that file over the phone's database with sync
                // progress, then rebuild the list. When no keys were collected, nothing reaches
                // the database.
                if (pks.Count > 0 && this.DeleteRecordDataInDB(this.voiceMemosConnectionStr, "ZRECORDING", pks.ToArray(), "z_pk") && this.ndMobile.CopyToPhone(this.voiceMemosdbPCTempPath, this.ndMobile.CommonPath.VoiceMemos_DB, this.OnSync, this.HideSyncProgressInfo))
                {
                    this.PopulateVoiceMemos2ListView();
                }
            }
        }

        /// <summary>
        /// 删除选中的SpeakEasy
        /// </summary>
        /// <param name="speaks"></param>
        private void DeleteSpeakEasy(List<SpeakEasy> speaks)
        {
            if (this.ndMobile != null && this.ndMobile.IsConnected) 
            {
                List<int> pks = new List<int>();
                // Keys are split by install type because PXL and IPA recordings live in two
                // separate databases, each written back to its own path on the phone.
                List<int> pksIPA = new List<int>();
                foreach (SpeakEasy speak in speaks)
                {
                    this.speakEasys.Remove(speak);
                    if (this.ndMobile.Exists(speak.Path))
                    {
                        this.ndMobile.DeleteFile(speak.Path);
                    }

                    if (speak.CurrentInstallType == SpeakEasy.InstallType.PXL)
                    {
                        pks.Add(speak.Pk);
                    }
                    else if (speak.CurrentInstallType == SpeakEasy.InstallType.IPA)
                    {
                        pksIPA.Add(speak.Pk);
                    }
                }

                // Each database is edited and copied back on its own, and when both have rows the
                // list is rebuilt after each one.
                if (pks.Count > 0 && this.DeleteRecordDataInDB(this.speakEasyPXLConnectionStr, "Recordings", pks.ToArray(), "PK") && this.ndMobile.CopyToPhone(this.speakEasyPXLdbPCTempPath, this.ndMobile.CommonPath.Pxl_SpeakEasy_DB, this.OnSync, this.HideSyncProgressInfo))
                {
                    this.PopulateSpeakEasy2ListView();
                }

                if (pksIPA.Count > 0 && this.DeleteRecordDataInDB(this.speakEasyIPAConnectionStr, "Recordings", pksIPA.ToArray(), "PK") && this.ndMobile.CopyToPhone(this.speakEasyIPAdbPCTempPath, this.ipaDbPhonePath, this.OnSync, this.HideSyncProgressInfo))
                {
                    this.PopulateSpeakEasy2ListView();
                }
            }
        }

        /// <summary>
        /// 删除Pc本地的对应的数据
        /// </summary>
        private bool DeleteRecordDataInDB(string connStr, string tableName, int[] rowids, string keyName)
        {
            // For ids 3, 7 and 9, the loop builds "3,7,9,", and the trim and parentheses turn that
            // into "(3,7,9)". The statement then reads Delete From [ZRECORDING] where z_pk in
            // (3,7,9). The ids are ints, so only digits and minus signs enter the text, and
            // callers pass at least one id.
            string strRows = string.Empty;
            foreach (int id in rowids)
            {
                strRows = strRows + id + ",";
            }
            strRows = "(" + strRows.TrimEnd(',') + ")";
            string msg = "";
            SQLiteConnection conn = null;
            try
            {
                conn = new SQLiteConnection(connStr);
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string sqlString = string.Format("Delete From [{0}] where {1} in {2}", tableName, keyName, strRows);
                SQLiteClass.ExecuteNoneQuery(sqlString, conn, null, null, ref msg);
                // Success means the helper left msg empty, and any exception returns false.
                return string.IsNullOrEmpty(msg);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Pc跟iPhone间复制文件回调
        /// </summary>
        /// <param name="total"></param>
        /// <param name="completed"></param>
        /// <param name="text"></param>
        private void OnSync(long total, long completed, int speed, string text, ref bool cancel)
        {
            // Progress callback for copying a database back to the phone. cancel is left as it was
            // passed in, and every call sleeps half a second on the UI thread before pumping
            // messages.
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        if (!this.ndLayoutContainer.InfoPanelVisible)
                        {
                            this.ShowSyncProgressInfo();
                        }
                        
                        this.ndProgressBar.Maximum = total;
                        this.ndProgressBar.Value = completed;
                        Thread.Sleep(500);
                        //解决进度条动态无效的问题
                        Application.DoEvents();
                    });
                this.Invoke(tInvoker);
            }
            else
            {
                if (!this.ndLayoutContainer.InfoPanelVisible)
                {
                    this.ShowSyncProgressInfo();
                }
                this.ndProgressBar.Maximum = total;
                this.ndProgressBar.Value = completed;
                Thread.Sleep(500);
                //解决进度条动态无效的问题
                Application.DoEvents();
            }
        }

        private void ShowSyncProgressInfo()
        {
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        this.ShowSyncProgressInfo();
                    });
                this.Invoke(tInvoker);
                return;
            }

            // The cancel button is hidden because OnSync does not read it. The label names the
            // source being synced, chosen from currentSelectRecorderType.
            this.nd_btn_Cancel.Visible = false;
            this.lblState.Text = this.currentSelectRecorderType == RecorderType.VoiceMemos ? this.ndResource.Language.GetString("Record.Message.SyncVoiceMemos") : this.ndResource.Language.GetString("Record.Message.SyncSpeakEasy");
            this.ndProgressBar.Value = 0;
            this.nd_btn_Cancel.Tag = null;
            this.ndLayoutContainer.ndInfoTitle = this.ndResource.Language.GetString("Record.Message.Sync");
            this.ndLayoutContainer.InfoPanelVisible = true;
            // The one-second sleep runs on the UI thread after the panel has been shown.
            Thread.Sleep(1000);
        }

        private void HideSyncProgressInfo(DataTransferCompletedEventArgs e)
        {
            ThreadInvoke tInvoker = null;
            if (this.InvokeRequired)
            {
                if (tInvoker == null)
                    tInvoker = new ThreadInvoke(delegate
                    {
                        this.HideSyncProgressInfo(e);
                    });
                this.Invoke(tInvoker);
                return;
            }

            // Ends the same way as HideProgressInfo: the bar is filled and repainted, and after
            // half a second the panel hides.
            this.ndProgressBar.Value = this.ndProgressBar.Maximum;
            Application.DoEvents();
            Thread.Sleep(500);
            this.ndLayoutContainer.InfoPanelVisible = false;
        }
        #region 事件--List双击/
        /// <summary>
        /// 声音备忘录双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvVoiceMemos_DoubleClick(object sender, EventArgs e)
        {
            // Plays only the first selected row. When Convert.ToInt32 rounds its Duration to 0, a
            // notice with the file name is shown and nothing plays.
            if (this.lvVoiceMemos.SelectedItems.Count > 0)
            {
                ListViewItem item = this.lvVoiceMemos.SelectedItems[0];
                VoiceMemos covMemo = item.Tag as VoiceMemos;
                if (covMemo != null)
                {
                    var len = Convert.ToInt32(covMemo.Duration);
                    if (len == 0)
                    {
                        item.Selected = true;
                        MessageBox.Show(string.Format(this.ndResource.Language.GetString("Record.Message.AudioTips"), Path.GetFileNameWithoutExtension(covMemo.FileName)), this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    this.Audition<VoiceMemos>(covMemo);
                }
            }
        }
        /// <summary>
        /// SpeakEasy双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvSpeakEasy_DoubleClick(object sender, EventArgs e)
        {
            if (this.lvSpeakEasy.SelectedItems.Count > 0)
            {
                ListViewItem item = this.lvSpeakEasy.SelectedItems[0];
                SpeakEasy covSpeakEasy = item.Tag as SpeakEasy;
                if (covSpeakEasy != null)
                {
                    // Only a Length of exactly zero is refused here, and the notice names the
                    // recording by its title.
                    if (covSpeakEasy.Length == 0)
                    {
                        item.Selected = true;
                        MessageBox.Show(string.Format(this.ndResource.Language.GetString("Record.Message.AudioTips"), covSpeakEasy.Title), this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    this.Audition<SpeakEasy>(covSpeakEasy);
                }
            }
        }

        private void lvVoiceMemos_MouseUp(object sender, MouseEventArgs e)
        {
            // After each mouse release, export is enabled only if something is selected.
            if (this.lvVoiceMemos.SelectedItems.Count > 0)
            {
                this.btnExport.Enabled = true;
            }
            else
            {
                this.btnExport.Enabled = false;
            }
        }

        private void lvSpeakEasy_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.lvSpeakEasy.SelectedItems.Count > 0)
            {
                this.btnExport.Enabled = true;
            }
            else
            {
                this.btnExport.Enabled = false;
            }
        }
        #endregion

        #region 按钮/菜单/界面控制
        /// <summary>
        /// 取消出错文件下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nd_btn_Cancel_Click(object sender, EventArgs e)
        {
            // The default answer is No. Yes stores a marker in Tag, which OnSingleFileDownLoading
            // reads on its next callback to report cancel, and then clears.
            if (MessageBox.Show(this.ndResource.Language.GetString("FileManager.Message.IsCancel"), this.ndResource.Language.GetString("Common.Message.Info"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                this.nd_btn_Cancel.Tag = true;
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the phone is connected and a folder is chosen.
            if (this.ndMobile != null && this.ndMobile.IsConnected)
            {
                FolderBrowserDialog fd = new FolderBrowserDialog();
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    List<string> phonePathList = new List<string>();
                    List<string> savePcPathList = new List<string>();
                    // saveFolder is set before any GetSavePath call, because every save path
                    // starts with it.
                    this.saveFolder = fd.SelectedPath;
                    int skipCounter = 0;
                    if (this.currentSelectRecorderType == RecorderType.SpeakEasy)
                    {
                        foreach (ListViewItem item in lvSpeakEasy.SelectedItems)
                        {
                            SpeakEasy speakEasy = item.Tag as SpeakEasy;
                            if (speakEasy != null)
                            {
                                // Rows whose length rounds to zero are counted and left out of the
                                // export, and they stay selected.
                                var len = Convert.ToInt32(Math.Round(speakEasy.Length, MidpointRounding.AwayFromZero));
                                if (len == 0)
                                {
                                    item.Selected = true;
                                    skipCounter++;
                                    continue;
                                }
                                phonePathList.Add(speakEasy.Path);
                                string savePath = this.GetSavePath<SpeakEasy>(speakEasy);
                                savePcPathList.Add(savePath);
                            }
                        }
                    }
                    else if (this.currentSelectRecorderType == RecorderType.VoiceMemos)
                    {
                        foreach (ListViewItem item in this.lvVoiceMemos.SelectedItems)
                        {
                            VoiceMemos voiceMemos = item.Tag as VoiceMemos;
                            if (voiceMemos != null)
                            {
                                // Convert.ToInt32 is used here as in the list, so the rows that
                                // are skipped are the ones shown tinted.
                                var len = Convert.ToInt32(voiceMemos.Duration);
                                if (len == 0)
                                {
                                    item.Selected = true;
                                    skipCounter++;
                                    continue;
                                }
                                phonePathList.Add(voiceMemos.Path);
                                string savePath = this.GetSavePath<VoiceMemos>(voiceMemos);
                                savePcPathList.Add(savePath);
                            }
                        }

                    }

                    // Both lists were filled in pairs, so index i in one matches index i in the
                    // other, as ExportRecordingFile requires.
                    int exportCounter = ExportRecordingFile(phonePathList, savePcPathList);
                    // The summary appears only when something was skipped. With 4 exported and 1
                    // skipped, ExportTips is formatted with 4 and 1.
                    if (skipCounter > 0)
                    {
                        MessageBox.Show(string.Format(this.ndResource.Language.GetString("Record.Message.ExportTips"), exportCounter, skipCounter), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }
        /// <summary>
        /// 右键--导出/删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rightClickMenu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // Dispatches by the item Name set in InitControls. Export and the select actions
                // reuse the button handlers with null arguments, which those handlers do not read.
                switch (item.Name)
                {
                    case "export":
                        this.btnExport_Click(null, null);
                        break;
                    case "delete":
                        DeleteRecord();
                        break;
                    case "selectAll":
                        this.btnSelectAll_Click(null, null);
                        break;
                    case "selectNone":
                        this.btnSelectNone_Click(null, null);
                        break;
                    case "reverseSelect":
                        this.btnReSelect_Click(null, null);
                        break;
                }
            }
        }

        private void rightClickMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Export and delete need a selection, and the three select actions need at least one
            // item in the current list.
            ListView currentListView = this.GetCurrentListView();
            int totalItemCount = currentListView.Items.Count;
            int selectedCount = currentListView.SelectedItems.Count;
            rightClickMenu.Items["export"].Enabled = selectedCount > 0;
            rightClickMenu.Items["delete"].Enabled = selectedCount > 0 ? true : false;
            rightClickMenu.Items["selectAll"].Enabled = totalItemCount > 0 ? true : false;
            rightClickMenu.Items["selectNone"].Enabled = totalItemCount > 0 ? true : false;
            rightClickMenu.Items["reverseSelect"].Enabled = totalItemCount > 0 ? true : false;
        }

        private void RecordForm_KeyDown(object sender, KeyEventArgs e)
        {
            // The designer sets KeyPreview on the form, so these keys reach it even while a list
            // has focus. Ctrl+A selects every row of the current list.
            if (e.Control && e.KeyCode == Keys.A)
            {
                this.btnSelectAll_Click(null, null);
            }
            // Delete acts only when something is selected, and DeleteRecord still asks for
            // confirmation.
            if (e.KeyCode == Keys.Delete)
            {
                ListView currentListView = this.GetCurrentListView();
                if (currentListView != null && currentListView.SelectedItems.Count > 0)
                {
                    this.DeleteRecord();
                }
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            // An empty list leaves btnExport as it was, and selecting every row enables it.
            ListView currentListView = this.GetCurrentListView();
            if (currentListView != null && currentListView.Items.Count > 0)
            {
                foreach (ListViewItem item in currentListView.Items)
                {
                    item.Selected = true;
                }
                this.btnExport.Enabled = true;
            }
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            ListView currentListView = this.GetCurrentListView();
            if (currentListView != null && currentListView.Items.Count > 0)
            {
                foreach (ListViewItem item in currentListView.Items)
                {
                    item.Selected = false;
                }
                this.btnExport.Enabled = false;
            }
        }

        private void btnReSelect_Click(object sender, EventArgs e)
        {
            ListView currentListView = this.GetCurrentListView();
            if (currentListView != null && currentListView.Items.Count > 0)
            {
                foreach (ListViewItem item in currentListView.Items)
                {
                    // Each row's selection is flipped. With rows A and B and only A selected, only
                    // B is selected afterwards, and export then follows the new count.
                    item.Selected = !item.Selected;
                }
                this.btnExport.Enabled = currentListView.SelectedItems.Count > 0 ? true : false;
            }
        }
        /// <summary>
        /// 声音备忘录列排序事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvVoiceMemos_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Column 2 holds size text such as "1.5 MB", which would sort by its characters, so
            // rows are compared by the byte counts GetCompareFileSize gives. Other columns use the
            // default sort.
            if (e.Column == 2)
            {
                int columnIndex = e.Column;
                ListView sortListView = (ListView)sender;
                bool isUp = false;

                PriviZo.SDK.Utility.ListViewItemCompareDelegate compare = delegate(object x, object y)
                {
                    ListViewItem itemx = x as ListViewItem;
                    ListViewItem itemy = y as ListViewItem;
                    // The entities come from Tag, which the Populate methods set on every item.
                    VoiceMemos recordingx = itemx.Tag as VoiceMemos;
                    VoiceMemos recordingy = itemy.Tag as VoiceMemos;

                    long sizex = GetCompareFileSize(recordingx.FileSize);
                    long sizey = GetCompareFileSize(recordingy.FileSize);

                    return sizex.CompareTo(sizey);
                };

                PriviZo.SDK.Utility.Common.ListViewSort(columnIndex, sortListView, isUp, compare);
            }
            else
            {
                //默认排序 
                PriviZo.SDK.Utility.Common.ListViewSort(e.Column, (ListView)sender, false);
            }
        }
        /// <summary>
        /// SpeakEasy列排序事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvSpeakEasy_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Column 3 is the SpeakEasy size column, and its Size text from the database is
            // compared the same way.
            if (e.Column == 3)
            {
                int columnIndex = e.Column;
                ListView sortListView = (ListView)sender;
                bool isUp = false;

                ListViewItemCompareDelegate compare = delegate(object x, object y)
                {
                    ListViewItem itemx = x as ListViewItem;
                    ListViewItem itemy = y as ListViewItem;
                    SpeakEasy recordingx = itemx.Tag as SpeakEasy;
                    SpeakEasy recordingy = itemy.Tag as SpeakEasy;

                    long sizex = GetCompareFileSize(recordingx.Size);
                    long sizey = GetCompareFileSize(recordingy.Size);

                    return sizex.CompareTo(sizey);
                };

                PriviZo.SDK.Utility.Common.ListViewSort(columnIndex, sortListView, isUp, compare);
            }
            else
            {
                //默认排序 
                PriviZo.SDK.Utility.Common.ListViewSort(e.Column, (ListView)sender, false);
            }
        }
        //文件大小排序
        private long GetCompareFileSize(string size)
        {
            long tempSize = 0;
            // Val reads the leading number, which is multiplied before the cast, so "1.5 MB" counts
            // as 1572864. A missing size, or text with none of the units, compares as 0.
            if (size == null)
            {
                return tempSize;
            }

            // Units are tested on the lower-cased text in the order kb, mb, bytes, gb. "2 GB"
            // contains none of the first three, so it reaches the last branch and gives
            // 2147483648.
            if (size.ToLower().Contains("kb"))
            {
                tempSize = (long)(Microsoft.VisualBasic.Conversion.Val(size) * 1024);
            }
            else if (size.ToLower().Contains("mb"))
            {
                tempSize = (long)(Microsoft.VisualBasic.Conversion.Val(size) * 1024 * 1024);
            }
            else if (size.ToLower().Contains("bytes"))
            {
                tempSize = (long)Microsoft.VisualBasic.Conversion.Val(size);
            }
            else if (size.ToLower().Contains("gb"))
            {
                tempSize = (long)(Microsoft.VisualBasic.Conversion.Val(size) * 1024 * 1024 * 1024);
            }
            return tempSize;
        }

        #endregion

        #region 枚举类型
        /// <summary>
        /// 支持录音类型
        /// </summary>
        [Flags]
        private enum RecorderType : int
        {
            /// <summary>
            /// 不支持
            /// </summary>
            Non = 0,
            /// <summary>
            /// 声音备忘录
            /// </summary>
            VoiceMemos = 1,
            /// <summary>
            /// SpeakEasy
            /// </summary>
            SpeakEasy = 2,
            /// <summary>
            /// 两者均安装
            /// </summary>
            InstalledTwo = 4
        }
        #endregion
    }
}
