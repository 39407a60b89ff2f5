/*
 * A single-line RichTextBox that bolds and greens any text matching a placeholder regex after
 * every text change. It can also cut the text down to the parts a validation regex matches. A
 * context menu inserts {-Page.*-} and {-Sys.*-} tokens and runs the usual edit commands. It also
 * takes over non-client drawing when the border is Fixed3D and visual styles are on: WM_NCCALCSIZE
 * reserves a border sized from the theme's EDIT content rectangle, WM_NCPAINT draws the themed
 * background into that strip, and CreateParams drops the client edge. borderRect is the state the
 * two message handlers share: the size pass writes it and the paint pass reads it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ComponentModel;


namespace LJRichTextBox
{
    public class LJRichTextBox : System.Windows.Forms.RichTextBox
    {
        /// <summary>
        /// 选择后的字体
        /// </summary>
        Font FontSelect;

        /// <summary>
        /// Token-insert menu items; InitializeComponent creates each one and wires it to its own
        /// Click handler.
        /// </summary>
        private ToolStripMenuItem menuItemWBVar;
        private ToolStripMenuItem menuItemPageUrl;
        private ToolStripMenuItem menuItemPageReferer;
        private ToolStripMenuItem menuItemPageTitle;
        private ToolStripMenuItem menuItemPageHtml;
        private ToolStripMenuItem menuItemPageCookie;
        private ToolStripMenuItem menuItemPageUserAgent;
        private ToolStripMenuItem menuItemSysVar;
        private ToolStripMenuItem menuItemTS10;
        private ToolStripMenuItem menuItemTS13;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem menuItemAppPath;
        private ToolStripMenuItem menuItemDesktopPath;

        /// <summary>
        /// 未选择的字体
        /// </summary>
        Font FontUnSelect;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// 获取或设置是否自动高亮
        /// </summary>
        [Browsable(true), Description("是否自动高亮")]
        public bool AutoHighLight { get; set; }


        /// <summary>
        /// 获取或设置高亮文本的正则表达式
        /// </summary>
        [Editor(
   "System.ComponentModel.Design.MultilineStringEditor, System.Design, "
   + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
   typeof(System.Drawing.Design.UITypeEditor)),
           Localizable(true),
           DefaultValue(@"\{\-var\.[^\r\n\-\}]+?\-\}|\{\-Page\.[^\r\n\-\}]+?\-\}")]
        [Description("自动高亮的正则表达式")]
        public string AutoHighLightText { get; set; }


        /// <summary>
        /// 获取或设置是否开启正则验证
        /// </summary>
        [Browsable(true), Description("是否正则验证")]
        public bool RegexValidate { get; set; }

        /// <summary>
        /// 获取或设置正则验证用的正则表达式
        /// </summary>
        [Editor(
   "System.ComponentModel.Design.MultilineStringEditor, System.Design, "
   + "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
   typeof(System.Drawing.Design.UITypeEditor)),
           Localizable(true)]
        [Description("正则验证规则")]
        public string RegexValidateText { get; set; }

        private Color _BorderColor = Color.DarkGray;
        /// <summary>
        /// 获得或设置控件的边框颜色
        /// </summary>
        [Category("外观"), Description("获得或设置控件的边框颜色"), DefaultValue(typeof(Color), "#CCC")]
        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                _BorderColor = value;
                this.Invalidate();
            }
        }



        /// <summary>
        /// Border thickness on each side (left, top, right, bottom as widths, not coordinates).
        /// WmNccalcsize computes it, and WmNcpaint uses it to cut the client area out of the clip
        /// region.
        /// </summary>
        private NativeMethods.RECT borderRect;

        public LJRichTextBox():base()
        {

            // Must run before the ItemClicked subscription below, because this call is what
            // assigns ContextMenuStrip.
            InitializeComponent();

            FontUnSelect = this.Font;
            // Bold copy of the font; OnFontChanged renews both when Font changes later.
            FontSelect = new Font(this.Font, FontStyle.Bold);
            // Highlighting and validation both run from this one handler, so every edit restyles
            // the whole text.
            this.TextChanged += new EventHandler(TextChangedEx);

            // Edit commands are dispatched by item Name in ContextMenuStripClickEx; token items
            // use their own Click handlers.
            this.ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenuStripClickEx);

            //设置文本框不需要换行
            this.Multiline = false;
            //设置文本框大小
            this.Size = new System.Drawing.Size(280, 21);
            //默认开启自动高亮
            AutoHighLight = true;

            // Turns off automatic link formatting so that only the highlight pass styles the text.
            DetectUrls = false;
        }

        /// <summary>
        /// Rebuilds the bold highlight font from the new Font so highlighted and plain text keep
        /// the same family and size.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FontUnSelect = this.Font;
            FontSelect = new Font(this.Font, FontStyle.Bold);
        }


        private void TextChangedEx(object sender, EventArgs e)
        {
            // Saved because Text assignment and the Select calls move the caret; it is restored as
            // a zero-length selection, so any selection length is lost.
            int selStart = this.SelectionStart;

            if (RegexValidate)
            {
                // Keeps only what the pattern matches, joined in order; for example, pattern \d on
                // "a1b22" matches "1", "2", "2" and leaves "122". Text with no match becomes
                // empty.
                var match = Regex.Match(this.Text, RegexValidateText);

                string filtered = string.Empty;
                while (match.Success)
                {
                    filtered += match.Value;
                    match = match.NextMatch();
                }
                this.Text = filtered;
                this.Select(selStart, 0);

            }

            if (AutoHighLight)
            {
                // The fallback is written back to the property, so it stays in use; unlike the
                // declared default, it also covers {-Sys.…-} tokens.
                if (string.IsNullOrEmpty(AutoHighLightText))
                {
                    AutoHighLightText = @"\{\-var\.[^\r\n\-\}]+?\-\}|\{\-Page\.[^\r\n\-\}]+?\-\}|\{\-Sys\.[^\r\n\-\}]+?\-\}";
                }


                // A pattern that is not valid makes Regex.Match throw; the empty catch keeps the
                // control usable but skips the caret restore.
                try
                {

                    // RightToLeft only changes the scan order. Index and Length still count from
                    // the left: in "a{-var.x-}" the match has Index 1 and Length 9.
                    var match = Regex.Match(this.Text, AutoHighLightText, System.Text.RegularExpressions.RegexOptions.RightToLeft);
                    // Everything is reset to the plain font and black first, so text that no
                    // longer matches loses its highlight.
                    this.SelectAll();
                    this.SelectionFont = FontUnSelect;
                    this.SelectionColor = Color.Black;

                    while (match.Success)
                    {
                        this.Select(match.Index, match.Length);
                        this.SelectionFont = FontSelect;
                        this.SelectionColor = Color.Green;
                        match = match.NextMatch();
                    }
                    this.Select(selStart, 0);
                }
                catch { }
            }
        }

        private void ContextMenuStripClickEx(object sender, ToolStripItemClickedEventArgs e)
        {
            // Cases must match the Names set in InitializeComponent; any other item, such as
            // submenu headers and token items, falls through and does nothing.
            switch (e.ClickedItem.Name)
            {
                case "menuItemUndo":
                    this.Undo();
                    break;

                case "menuItemCut":
                    this.Cut();
                    break;

                case "menuItemCopy":
                    this.Copy();
                    break;

                case "menuItemPaste":
                    this.Paste();
                    break;

                case "menuItemDel":
                    // Replaces the selection with nothing; with no selection, the text stays
                    // unchanged.
                    this.SelectedText = "";
                    break;

                case "menuItemSelectAll":
                    this.SelectAll();
                    break;
            }
        }


        /// <summary>
        /// 在光标处插入文本
        /// </summary>
        /// <param name="str"></param>
        public void InsertText(string str)
        {
            // Replaces the current selection, or inserts at the caret when nothing is selected.
            this.SelectedText = str;
        }

        /// <summary>
        /// 在光标处插入自定义颜色的文本
        /// </summary>
        /// <param name="str"></param>
        public void InsertText(string str, Color color)
        {
            // The start is read before insertion because setting SelectedText moves the caret to
            // the end of the new text. For caret 3 and "abc", positions 3–5 are coloured and the
            // caret ends at 6. That assignment also raises TextChanged, so the highlight pass runs
            // before this colouring; the next edit with AutoHighLight on resets the colour to
            // black unless the text matches the pattern.
            int index = this.SelectionStart;
            int length = str.Length;
            this.SelectedText = str;
            this.Select(index, length);
            this.SelectionColor = color;
            this.SelectionFont = FontSelect;
            // A zero-length selection after the insert is reset to black and the normal font, so
            // later typing is not coloured.
            this.Select(index + length, 0);
            this.SelectionColor = Color.Black;
            this.SelectionFont = this.Font;
        }


       
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuItemCut;
        private ToolStripMenuItem menuItemCopy;
        private ToolStripMenuItem menuItemUndo;


        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuItemPaste;
        private ToolStripMenuItem menuItemDel;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuItemSelectAll;


        /// <summary>
        /// Builds the context menu: two token submenus, then Undo and Select All, then the
        /// clipboard commands, each group set off by separators. The strip is attached to the
        /// control only at the end, through ContextMenuStrip.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LJRichTextBox));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemWBVar = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageUrl = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageReferer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageTitle = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageHtml = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageCookie = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPageUserAgent = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSysVar = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemTS10 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemTS13 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAppPath = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDesktopPath = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDel = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemWBVar,
            this.menuItemSysVar,
            this.toolStripSeparator1,
            this.menuItemUndo,
            this.menuItemSelectAll,
            this.toolStripSeparator2,
            this.menuItemCut,
            this.menuItemCopy,
            this.menuItemPaste,
            this.menuItemDel});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(188, 224);
            
            // 
            // menuItemWBVar
            // 
            this.menuItemWBVar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemPageUrl,
            this.menuItemPageReferer,
            this.menuItemPageTitle,
            this.menuItemPageHtml,
            this.menuItemPageCookie,
            this.menuItemPageUserAgent});
            this.menuItemWBVar.Image = ((System.Drawing.Image)(resources.GetObject("menuItemWBVar.Image")));
            this.menuItemWBVar.Name = "menuItemWBVar";
            this.menuItemWBVar.Size = new System.Drawing.Size(187, 26);
            this.menuItemWBVar.Text = "插入浏览器变量";
            
            // 
            // menuItemPageUrl
            // 
            this.menuItemPageUrl.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageUrl.Image")));
            this.menuItemPageUrl.Name = "menuItemPageUrl";
            this.menuItemPageUrl.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageUrl.Text = "当前页地址 {-Page.Url-}";
            this.menuItemPageUrl.Click += new System.EventHandler(this.menuItemPageUrl_Click);
            // 
            // menuItemPageReferer
            // 
            this.menuItemPageReferer.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageReferer.Image")));
            this.menuItemPageReferer.Name = "menuItemPageReferer";
            this.menuItemPageReferer.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageReferer.Text = "当前页来源 {-Page.Referer-}";
            this.menuItemPageReferer.Click += new System.EventHandler(this.menuItemPageReferer_Click);
            // 
            // menuItemPageTitle
            // 
            this.menuItemPageTitle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageTitle.Image")));
            this.menuItemPageTitle.Name = "menuItemPageTitle";
            this.menuItemPageTitle.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageTitle.Text = "当前页标题 {-Page.Title-}";
            this.menuItemPageTitle.Click += new System.EventHandler(this.menuItemPageTitle_Click);
            // 
            // menuItemPageHtml
            // 
            this.menuItemPageHtml.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageHtml.Image")));
            this.menuItemPageHtml.Name = "menuItemPageHtml";
            this.menuItemPageHtml.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageHtml.Text = "当前页Html {-Page.Html-}";
            this.menuItemPageHtml.Click += new System.EventHandler(this.menuItemPageHtml_Click);
            // 
            // menuItemPageCookie
            // 
            this.menuItemPageCookie.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageCookie.Image")));
            this.menuItemPageCookie.Name = "menuItemPageCookie";
            this.menuItemPageCookie.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageCookie.Text = "当前页Cookie {-Page.Cookie-}";
            this.menuItemPageCookie.Click += new System.EventHandler(this.menuItemPageCookie_Click);
            // 
            // menuItemPageUserAgent
            // 
            this.menuItemPageUserAgent.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPageUserAgent.Image")));
            this.menuItemPageUserAgent.Name = "menuItemPageUserAgent";
            this.menuItemPageUserAgent.Size = new System.Drawing.Size(351, 26);
            this.menuItemPageUserAgent.Text = "当前页UserAgent {-Page.UserAgent-}";
            this.menuItemPageUserAgent.Click += new System.EventHandler(this.menuItemPageUserAgent_Click);
            // 
            // menuItemSysVar
            // 
            this.menuItemSysVar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemTS10,
            this.menuItemTS13,
            this.toolStripSeparator3,
            this.menuItemAppPath,
            this.menuItemDesktopPath});
            this.menuItemSysVar.Image = ((System.Drawing.Image)(resources.GetObject("menuItemSysVar.Image")));
            this.menuItemSysVar.Name = "menuItemSysVar";
            this.menuItemSysVar.Size = new System.Drawing.Size(187, 26);
            this.menuItemSysVar.Text = "插入系统变量";
            // 
            // menuItemTS10
            // 
            this.menuItemTS10.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTS10.Image")));
            this.menuItemTS10.Name = "menuItemTS10";
            this.menuItemTS10.Size = new System.Drawing.Size(287, 26);
            this.menuItemTS10.Text = "10位时间戳 {-Sys.TS10-}";
            this.menuItemTS10.Click += new System.EventHandler(this.menuItemTS10_Click);
            // 
            // menuItemTS13
            // 
            this.menuItemTS13.Image = ((System.Drawing.Image)(resources.GetObject("menuItemTS13.Image")));
            this.menuItemTS13.Name = "menuItemTS13";
            this.menuItemTS13.Size = new System.Drawing.Size(287, 26);
            this.menuItemTS13.Text = "13位时间戳 {-Sys.TS13-}";
            this.menuItemTS13.Click += new System.EventHandler(this.menuItemTS13_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(284, 6);
            // 
            // menuItemAppPath
            // 
            this.menuItemAppPath.Image = ((System.Drawing.Image)(resources.GetObject("menuItemAppPath.Image")));
            this.menuItemAppPath.Name = "menuItemAppPath";
            this.menuItemAppPath.Size = new System.Drawing.Size(291, 26);
            this.menuItemAppPath.Text = "软件目录 {-Sys.AppPath-}";
            this.menuItemAppPath.Click += new System.EventHandler(this.menuItemAppPath_Click);
            // 
            // menuItemDesktopPath
            // 
            this.menuItemDesktopPath.Image = ((System.Drawing.Image)(resources.GetObject("menuItemDesktopPath.Image")));
            this.menuItemDesktopPath.Name = "menuItemDesktopPath";
            this.menuItemDesktopPath.Size = new System.Drawing.Size(291, 26);
            this.menuItemDesktopPath.Text = "桌面路径 {-Sys.DesktopPath-}";
            this.menuItemDesktopPath.Click += new System.EventHandler(this.menuItemDesktopPath_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(184, 6);
            // 
            // menuItemUndo
            // 
            
            this.menuItemUndo.Name = "menuItemUndo";
            this.menuItemUndo.Size = new System.Drawing.Size(187, 26);
            this.menuItemUndo.Text = "撤消(&U)";
            // 
            // menuItemSelectAll
            // 
            
            this.menuItemSelectAll.Name = "menuItemSelectAll";
            this.menuItemSelectAll.Size = new System.Drawing.Size(187, 26);
            this.menuItemSelectAll.Text = "全选(&A)";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(184, 6);
            // 
            // menuItemCut
            // 
            
            this.menuItemCut.Name = "menuItemCut";
            this.menuItemCut.Size = new System.Drawing.Size(187, 26);
            this.menuItemCut.Text = "剪切(&X)";
            // 
            // menuItemCopy
            // 
            
            this.menuItemCopy.Name = "menuItemCopy";
            this.menuItemCopy.Size = new System.Drawing.Size(187, 26);
            this.menuItemCopy.Text = "复制(&C)";
            // 
            // menuItemPaste
            // 
            
            this.menuItemPaste.Name = "menuItemPaste";
            this.menuItemPaste.Size = new System.Drawing.Size(187, 26);
            this.menuItemPaste.Text = "粘贴(&P)";
            // 
            // menuItemDel
            // 
            
            this.menuItemDel.Name = "menuItemDel";
            this.menuItemDel.Size = new System.Drawing.Size(187, 26);
            this.menuItemDel.Text = "删除(&D)";
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each token handler replaces the selection with a token that the default highlight
        /// pattern matches, so the token shows bold and green once TextChanged fires.
        /// </summary>
        private void menuItemPageUrl_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Url-}";
        }

        private void menuItemPageReferer_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Referer-}";
        }

        private void menuItemPageTitle_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Title-}";
        }

        private void menuItemPageHtml_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Html-}";
        }

        private void menuItemPageCookie_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.Cookie-}";
        }

        private void menuItemPageUserAgent_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Page.UserAgent-}";
        }

        private void menuItemTS10_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.TS10-}";
        }

        private void menuItemTS13_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.TS13-}";
        }

        private void menuItemAppPath_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.AppPath-}";
        }

        private void menuItemDesktopPath_Click(object sender, EventArgs e)
        {
            this.SelectedText = "{-Sys.DesktopPath-}";
        }






        /// <summary>
        /// The two non-client handlers call base processing themselves before adding their own
        /// work. The theme-change message is not passed on; UpdateStyles rebuilds CreateParams so
        /// the client-edge check runs again.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case NativeMethods.WM_NCPAINT:
                    this.WmNcpaint(ref m);
                    break;
                case NativeMethods.WM_NCCALCSIZE:
                    this.WmNccalcsize(ref m);
                    break;
                case NativeMethods.WM_THEMECHANGED:
                    this.UpdateStyles();
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// WM_NCCALCSIZE (131) message handler
        /// </summary>
        /// <param name="m">Windows Message</param>
        private void WmNccalcsize(ref Message m)
        {
            // Default processing computes the client area first; it is shrunk further only when
            // the themed border applies.
            base.WndProc(ref m);
            if (!this.RenderWithVisualStyles())
                return;

            NativeMethods.NCCALCSIZE_PARAMS csp = new NativeMethods.NCCALCSIZE_PARAMS();

            // Use different initial rectangle for different value of wParam 
            // (for Form: SIZE, for Control: REDRAW)
            NativeMethods.RECT inRect;
            // With wParam zero, lParam points to a single RECT. Otherwise it points to
            // NCCALCSIZE_PARAMS, whose first rectangle is read here and then replaced with the
            // client rectangle.
            if (m.WParam == IntPtr.Zero)
            {
                inRect = (NativeMethods.RECT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.RECT));
            }
            else
            {
                csp = (NativeMethods.NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.NCCALCSIZE_PARAMS));
                inRect = csp.rgrc0;
            }

            NativeMethods.RECT outRect;
            IntPtr hdc = NativeMethods.GetWindowDC(this.Handle);
            IntPtr hTheme = NativeMethods.OpenThemeData(this.Handle, "EDIT");

            // Zero means success; part 1 must match the part drawn in WmNcpaint so the reserved and
            // painted borders agree.
            if (NativeMethods.GetThemeBackgroundContentRect(hTheme, hdc, 1, NativeMethods.ETS_NORMAL, ref inRect, out outRect) == 0)
            {
                // Shrinks the content rectangle one pixel on each side. For a window of 0,0,100,21
                // and a content rectangle of 2,2,98,19, the result is 3,3,97,18, which gives
                // borderRect 3,3,3,3.
                outRect.Inflate(-1, -1);
                this.borderRect = new NativeMethods.RECT(outRect.Left - inRect.Left, outRect.Top - inRect.Top, inRect.Right - outRect.Right, inRect.Bottom - outRect.Bottom);

                if (m.WParam == IntPtr.Zero)
                {
                    Marshal.StructureToPtr(outRect, m.LParam, false);
                }
                else
                {
                    csp.rgrc0 = outRect;
                    Marshal.StructureToPtr(csp, m.LParam, false);
                }

                // Asks Windows to redraw the whole window after the client area changes.
                m.Result = new IntPtr(NativeMethods.WVR_REDRAW);
            }

            // Both handles are released whether or not the content rectangle was obtained.
            NativeMethods.CloseThemeData(hTheme);
            NativeMethods.ReleaseDC(this.Handle, hdc);
        }

        /// <summary>
        /// WM_NCPAINT (133) message handler
        /// </summary>
        /// <param name="m">Windows Message</param>
        private void WmNcpaint(ref Message m)
        {
            // Default frame painting runs first; the themed background is then drawn over it.
            base.WndProc(ref m);
            if (!this.RenderWithVisualStyles())
                return;

            int stateId;

            int partId = 1;
            // Disabled takes precedence over read-only.
            if (this.Enabled == true)
            {
                if (this.ReadOnly == true)
                    stateId = NativeMethods.ETS_READONLY;
                else
                    stateId = NativeMethods.ETS_NORMAL;
            }
            else
            {
                stateId = NativeMethods.ETS_DISABLED;
            }

            // Get the window rectangle
            NativeMethods.RECT outRect;
            NativeMethods.GetWindowRect(this.Handle, out outRect);
            // Turns the screen rectangle into window-relative coordinates, since the window DC's
            // origin is the window's top-left corner: 200,100,480,121 becomes 0,0,280,21.
            outRect.Right -= outRect.Left;
            outRect.Bottom -= outRect.Top;
            outRect.Top = outRect.Left = 0;

            // Get the DC of the whole window
            IntPtr hdc = NativeMethods.GetWindowDC(this.Handle);

            // Excludes the inner rectangle from the clipping region 
            NativeMethods.RECT innerRect = outRect;
            innerRect.Left += borderRect.Left;
            innerRect.Top += borderRect.Top;
            innerRect.Right -= borderRect.Right;
            innerRect.Bottom -= borderRect.Bottom;

            // Clips the client area out so the theme drawing covers only the border strip and
            // leaves the text alone.
            NativeMethods.ExcludeClipRect(hdc, innerRect.Left, innerRect.Top, innerRect.Right, innerRect.Bottom);

            // Paint the non-client area
            IntPtr hTheme = NativeMethods.OpenThemeData(this.Handle, "EDIT");

            // When the theme part has see-through pixels, the parent's background is painted first
            // so they show the parent and not leftover pixels.
            if (NativeMethods.IsThemeBackgroundPartiallyTransparent(hTheme, partId, NativeMethods.ETS_NORMAL) != 0)
            {
                NativeMethods.DrawThemeParentBackground(this.Handle, hdc, ref outRect);
            }

            NativeMethods.DrawThemeBackground(hTheme, hdc, partId, stateId, ref outRect, IntPtr.Zero);
            NativeMethods.CloseThemeData(hTheme);

            NativeMethods.ReleaseDC(this.Handle, hdc);

            // Inform Windows that no further painting required
            m.Result = IntPtr.Zero;
        }

        /// <summary>
        /// Uses Application.RenderWithVisualStyles through reflection when that property exists.
        /// Otherwise it requires an NT platform at version 5.1 or later (5.0 and 4.x fail), a
        /// DllGetVersion major version above 5, and an active theme applied to the application.
        /// </summary>
        private bool VisualStylesEnabled()
        {
            PropertyInfo prop = typeof(Application).GetProperty("RenderWithVisualStyles");

            if (prop != null)
                return (bool)prop.GetValue(null, null);

            OperatingSystem os = Environment.OSVersion;

            if (os.Platform != PlatformID.Win32NT)
                return false;

            if (os.Version.Major != 5 || os.Version.Minor < 1)
            {
                if (os.Version.Major <= 5)
                    return false;
            }

            NativeMethods.DLLVersionInfo dvi = new NativeMethods.DLLVersionInfo();
            dvi.cbSize = Marshal.SizeOf(typeof(NativeMethods.DLLVersionInfo));

            if (NativeMethods.DllGetVersion(ref dvi) != 0)
                return false;

            if (dvi.dwMajorVersion <= 5)
                return false;

            return (NativeMethods.IsThemeActive() && NativeMethods.IsAppThemed());
        }
        private bool RenderWithVisualStyles()
        {
            // Only the Fixed3D style gets the themed border; every other border style keeps
            // default drawing and skips the custom non-client code.
            return this.BorderStyle == BorderStyle.Fixed3D && this.VisualStylesEnabled();
        }

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;

				if (this.RenderWithVisualStyles())
				{
					// Removes the system's sunken client edge so it is not drawn inside the themed
					// border. The XOR only clears the bit, because the bit is checked as set
					// first.
					if ((cp.ExStyle & NativeMethods.WS_EX_CLIENTEDGE) == NativeMethods.WS_EX_CLIENTEDGE)
						cp.ExStyle ^= NativeMethods.WS_EX_CLIENTEDGE;
				}
				
				return cp;
			}
		}
        



    }
}
