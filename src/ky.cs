/*
 * Builds a Windows Forms tool that writes a T-SQL script to copy a database under a new name with
 * BACKUP and RESTORE WITH MOVE, along with the shared window styling it sits in. Ky holds the
 * colours, fonts, embedded images, a button factory and application start-up. KyForm adds a
 * header, a two-colour stripe, a footer status line and a Body panel for derived forms to fill,
 * and it opens KyAbout from the header mark, the header button or F1. MainForm fills Body with
 * eight text fields and a checkbox and regenerates the script text on every edit, and it never
 * opens a database connection. Given a --kyshot= argument, KyForm instead captures its window or
 * the About dialog to a PNG and exits, and derived forms load sample input through PrepareShot
 * first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObleRio
{
    #region Ümumi sistem

    /// <summary>
    /// Static fields are initialised together the first time Ky is touched, so a resource name that
    /// does not resolve fails there, before any form exists.
    /// </summary>
    public static class Ky
    {
        /// <summary>
        /// Red and Yellow paint both stripe bars and the primary buttons, and Dark and Gray serve
        /// as text colours, so changing one restyles every window.
        /// </summary>
        public static readonly Color Back = Color.FromArgb(245, 246, 248), Dark = Color.FromArgb(33, 37, 41), Gray = Color.FromArgb(108, 117, 125),
            Red = Color.FromArgb(200, 16, 46), Yellow = Color.FromArgb(255, 193, 7);
        /// <summary>
        /// These fonts are shared by all controls for the life of the process and are never
        /// disposed.
        /// </summary>
        public static readonly Font UiFont = new Font("Segoe UI", 10f), UiBold = new Font("Segoe UI", 10f, FontStyle.Bold),
            TitleFont = new Font("Segoe UI", 16f, FontStyle.Bold), SubFont = new Font("Segoe UI", 9f), Mono = new Font(FontFamily.GenericMonospace, 10f);
        // The art files are embedded by the build file; replacing a file replaces the picture.
        public static readonly Icon AppIcon = new Icon(Res("app.ico"));
        /// <summary>
        /// Image.FromStream needs its stream to stay open while the image is in use, and these
        /// streams are never closed, so the images stay valid.
        /// </summary>
        public static readonly Image Mark = Image.FromStream(Res("mark.png")), Logo = Image.FromStream(Res("logo.png"));
        public static readonly string Version = typeof(Ky).Assembly.GetName().Version.ToString(3);

        /// <summary>
        /// Looks up the embedded resource by its exact manifest name, so the names passed in must
        /// match what the build embeds.
        /// </summary>
        private static System.IO.Stream Res(string name) { return typeof(Ky).Assembly.GetManifestResourceStream(name); }

        /// <summary>
        /// A primary button gets a red fill, white text and a red border, and any other button gets
        /// a white fill, dark text and a gray border. GrowAndShrink auto-sizing makes the width
        /// follow the caption.
        /// </summary>
        public static Button Btn(string text, bool primary, EventHandler onClick)
        {
            var b = new Button { Text = text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand,
                BackColor = primary ? Red : Color.White, ForeColor = primary ? Color.White : Dark, Padding = new Padding(8, 2, 8, 2), Margin = new Padding(4, 0, 4, 0) };
            b.FlatAppearance.BorderColor = primary ? Red : Gray;
            b.Click += onClick;
            return b;
        }

        /// <summary>
        /// Hands the address string to Process.Start, so the system shell decides which browser
        /// opens it.
        /// </summary>
        public static void OpenUrl(string url) { System.Diagnostics.Process.Start(url); }

        /// <summary>
        /// Visual styles and the text-rendering default must be set before any window is created,
        /// which is why this takes a factory and calls it only after both settings.
        /// </summary>
        public static void Run(Func<Form> create)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(create());
        }
    }

    /// <summary>
    /// Supplies the common frame: derived forms add their content to Body, can put extra buttons in
    /// HeaderButtons, report progress through Status and override PrepareShot for capture mode.
    /// </summary>
    public class KyForm : Form
    {
        protected readonly Panel Body;
        protected readonly FlowLayoutPanel HeaderButtons;
        private readonly Label _status;
        private readonly string _title;
        private readonly string _subtitle;
        private readonly string _aboutText;
        /// <summary>
        /// Set by ShowCentered. In capture mode this window is photographed instead of the main
        /// form, unless --kyabout overrides it.
        /// </summary>
        protected Form ShotTarget;
        /// <summary>
        /// The three strings are kept so that every About dialog opened later, by click, F1 or
        /// capture mode, shows the same title, subtitle and text.
        /// </summary>
        public KyForm(string title, string subtitle, string aboutText)
        {
            _title = title; _subtitle = subtitle; _aboutText = aboutText;
            Text = title + " – ObleRio"; Icon = Ky.AppIcon;
            Font = Ky.UiFont; BackColor = Ky.Back;
            AutoScaleMode = AutoScaleMode.Dpi;
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(900, 600);
            Size = new Size(1200, 780);

            var header = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Color.White };
            var mark = new PictureBox { Image = Ky.Mark, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(48, 48), Location = new Point(14, 10), Cursor = Cursors.Hand };
            mark.Click += (s, e) => ShowAbout();
            var t1 = new Label { Text = title, Font = Ky.TitleFont, ForeColor = Ky.Dark, AutoSize = true, Location = new Point(70, 9) };
            var t2 = new Label { Text = subtitle, Font = Ky.SubFont, ForeColor = Ky.Gray, AutoSize = true, Location = new Point(72, 40) };
            // Docked right with auto-size, so buttons added by derived forms line up beside the
            // About button without wrapping. The top padding of 18 centres them in the 68-pixel
            // header.
            HeaderButtons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Padding = new Padding(0, 18, 12, 0), BackColor = Color.White };
            HeaderButtons.Controls.Add(Ky.Btn("ObleRio haqqında", false, (s, e) => ShowAbout()));
            header.Controls.AddRange(new Control[] { HeaderButtons, mark, t1, t2 });

            var stripe = new Panel { Dock = DockStyle.Top, Height = 4 };
            stripe.Paint += (s, e) =>
            {
                // The red part takes 62% of the width by integer division and yellow fills the
                // rest. For example, width 1200 gives red 744 and yellow 456.
                int red = stripe.Width * 62 / 100;
                using (var b1 = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(b1, 0, 0, red, 4);
                using (var b2 = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(b2, red, 0, stripe.Width - red, 4);
            };
            // The split depends on the current width, so the whole strip is invalidated on resize.
            // Otherwise only newly exposed pixels would repaint and the old boundary would remain.
            stripe.Resize += (s, e) => stripe.Invalidate();

            var footer = new Panel { Dock = DockStyle.Bottom, Height = 28, BackColor = Ky.Dark };
            _status = new Label { Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10, 0, 0, 0), Text = "Hazırdır" };
            var web = new LinkLabel { Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight, Padding = new Padding(0, 6, 10, 0),
                Text = "ObleRio · 1C proqramlaşdırma və təhsil mərkəzi · oblerio.az", LinkColor = Ky.Yellow, ActiveLinkColor = Color.White, LinkBehavior = LinkBehavior.HoverUnderline };
            // The link covers only the trailing "oblerio.az". This depends on the label text
            // ending with exactly that string.
            web.LinkArea = new LinkArea(web.Text.Length - "oblerio.az".Length, "oblerio.az".Length);
            web.LinkClicked += (s, e) => Ky.OpenUrl("https://oblerio.az");
            footer.Controls.Add(_status);
            footer.Controls.Add(web);

            // Body is added first and the footer last. Docking is laid out from the last added
            // control back to the first, so the footer and header claim their edges, the stripe
            // lands under the header, and Body fills whatever remains.
            Body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = Ky.Back };
            Controls.Add(Body);
            Controls.Add(stripe);
            Controls.Add(header);
            Controls.Add(footer);

            // KeyPreview routes keys to the form before the focused child, so F1 opens About even
            // while a text box has focus.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.F1) { ShowAbout(); e.Handled = true; } };

            // Görsel yoxlama rejimi 
            string shot = Environment.GetCommandLineArgs().FirstOrDefault(a => a.StartsWith("--kyshot="));
            // The output path is the text after the 9-character "--kyshot=" prefix. For example,
            // --kyshot=C:\s\a.png saves to C:\s\a.png.
            if (shot != null)
            {
                // This is an exact-match flag that switches the capture from the main window to a
                // freshly opened About dialog.
                bool about = Environment.GetCommandLineArgs().Contains("--kyabout");
                // Runs once the form is first shown. The delays give layout and the derived form's
                // preparation time to settle, and any exception from PrepareShotAsync is swallowed
                // so a capture is still taken.
                Shown += async (s, e) =>
                {
                    await Task.Delay(1500);
                    try { await PrepareShotAsync(); } catch { }
                    await Task.Delay(1500);

                    Form target = ShotTarget ?? this;
                    if (about)
                    {
                        // Shown modeless rather than with ShowDialog so this handler keeps running
                        // and can capture it. The 800 ms wait lets it paint.
                        var ab = new KyAbout(_title, _subtitle, _aboutText) { StartPosition = FormStartPosition.CenterParent };
                        ab.Show(this);
                        target = ab;
                        await Task.Delay(800);
                    }

                    // CopyFromScreen copies whatever pixels are on screen, so the target is
                    // raised, activated and repainted first, otherwise an overlapping window would
                    // end up in the image.
                    target.TopMost = true;
                    target.Activate();
                    target.Refresh();
                    await Task.Delay(600);

                    Rectangle bounds = target.Bounds;
                    RECT r;
                    // When the DWM query succeeds it returns 0 and its rectangle replaces Bounds.
                    // On any failure the plain Bounds are captured.
                    if (DwmGetWindowAttribute(target.Handle, 9, out r, Marshal.SizeOf(typeof(RECT))) == 0)
                        bounds = Rectangle.FromLTRB(r.L, r.T, r.R, r.B);

                    // The bitmap matches the chosen rectangle, and the screen area is copied to
                    // its origin. Application.Exit then ends the process, so capture mode produces
                    // one image per run.
                    using (var bmp = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                        bmp.Save(shot.Substring(9), System.Drawing.Imaging.ImageFormat.Png);
                    }
                    Application.Exit();
                };
            }
        }

        /// <summary>
        /// Sequential layout keeps the four ints in left, top, right, bottom order, matching the
        /// native rectangle that the DWM call fills, and Marshal.SizeOf passes its 16-byte size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int L, T, R, B; }
        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hwnd, int attr, out RECT rect, int size);

        /// <summary>
        /// Empty by default. A derived form overrides it to load sample data before capture, or
        /// overrides PrepareShotAsync instead when it has to await something.
        /// </summary>
        protected virtual void PrepareShot() { }
        protected virtual Task PrepareShotAsync() { PrepareShot(); return Task.CompletedTask; }
        /// <summary>
        /// Position is set manually after Show so the child's size is final. For example, a parent
        /// at Left 100 and Width 1200 with a 400-wide child places the child at Left 500. The
        /// window also becomes the capture target.
        /// </summary>
        protected void ShowCentered(Form f)
        {
            f.StartPosition = FormStartPosition.Manual;
            f.Show(this);
            f.Location = new Point(Left + (Width - f.Width) / 2, Top + (Height - f.Height) / 2);
            ShotTarget = f;
        }

        /// <summary>
        /// The setter forces an immediate repaint so a new message shows even when the UI thread
        /// stays busy right after setting it.
        /// </summary>
        public string Status { get { return _status.Text; } set { _status.Text = value; _status.Refresh(); } }

        /// <summary>
        /// Opens a fresh modal dialog owned by this form, and the using block disposes it once it
        /// closes.
        /// </summary>
        public void ShowAbout()
        {
            using (var a = new KyAbout(_title, _subtitle, _aboutText)) a.ShowDialog(this);
        }
    }

    /// <summary>
    /// A fixed, auto-sized dialog. The root is a one-column table holding a two-column head (logo
    /// and text) above a separator, descriptive labels and the buttons.
    /// </summary>
    public class KyAbout : Form
    {
        public KyAbout(string app, string subtitle, string aboutApp)
        {
            Text = "ObleRio haqqında"; Icon = Ky.AppIcon; Font = Ky.UiFont; BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;
            ShowInTaskbar = false; StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(20);

            var root = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new Point(20, 20) };
            var head = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0) };
            var logo = new PictureBox { Image = Ky.Logo, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(200, 200), Margin = new Padding(0, 0, 16, 0) };
            var txt = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            // Auto-sized labels with MaximumSize(w, 0) wrap at w pixels and grow downward without
            // a height limit. 424 fits beside the 200-pixel logo, and 640 spans the dialog.
            Label L(string t, Font f, Color c, int w, Padding m) { return new Label { Text = t, Font = f, ForeColor = c, AutoSize = true, MaximumSize = new Size(w, 0), Margin = m }; }
            txt.Controls.Add(L(app, Ky.TitleFont, Ky.Dark, 424, new Padding(0, 4, 0, 2)));
            txt.Controls.Add(L("Versiya " + Ky.Version + " · pulsuz tətbiq", Ky.SubFont, Ky.Gray, 424, new Padding(2, 0, 0, 10)));
            txt.Controls.Add(L(aboutApp, Ky.UiFont, Ky.Dark, 424, new Padding(2, 0, 0, 0)));
            head.Controls.Add(logo, 0, 0); head.Controls.Add(txt, 1, 0);
            root.Controls.Add(head);
            // This bar uses the same 62% red split as the main window stripe, on a fixed 640-pixel
            // width.
            var sep = new Panel { Size = new Size(640, 3), Margin = new Padding(0, 14, 0, 10) };
            sep.Paint += (s, e) =>
            {
                using (var b1 = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(b1, 0, 0, sep.Width * 62 / 100, 3);
                using (var b2 = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(b2, sep.Width * 62 / 100, 0, sep.Width, 3);
            };
            root.Controls.Add(sep);
            root.Controls.Add(L("ObleRio – 1C proqramlaşdırma və təhsil mərkəzi", Ky.UiBold, Ky.Red, 640, new Padding(0, 0, 0, 6)));
            root.Controls.Add(L("ObleRio Bakıda fəaliyyət göstərən komandadır: 1C proqramlaşdırma, sistem inteqrasiyası, n8n əsaslı biznes avtomatlaşdırması və 1C təlimləri (fərdi və korporativ kurslar) üzrə xidmət göstərir.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(L("oblerio.az saytında pulsuz 1C emalları, onlayn alətlər (əmək haqqı, kredit, ƏDV kalkulyatorları, QR Studio), 1C xətaları kataloqu, kurs proqramı və məqalələr var. Bu tətbiq ObleRio tərəfindən pulsuz paylanır.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(L("Sayt: oblerio.az   ·   Telefon: +994 00 000 00 00", Ky.UiFont, Ky.Gray, 640, new Padding(0, 0, 0, 12)));
            // The flow runs right to left, so Close, added first, sits at the right edge and the
            // site button sits to its left.
            var btns = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Size = new Size(640, 40), Margin = new Padding(0) };
            var close = Ky.Btn("Bağla", false, (s, e) => Close());
            var web = Ky.Btn("oblerio.az saytına keç", true, (s, e) => Ky.OpenUrl("https://oblerio.az"));
            btns.Controls.Add(close); btns.Controls.Add(web);
            root.Controls.Add(btns);
            // Close serves as both Accept and Cancel, so Enter and Esc each dismiss the dialog.
            AcceptButton = close; CancelButton = close;
            Controls.Add(root);
        }
    }

    #endregion
}

namespace ObleRio.BazaKopyalama
{
    /// <summary>
    /// The only derived form. It collects names and paths and shows the generated script in a
    /// read-only text box.
    /// </summary>
    public class MainForm : KyForm
    {
        private const string AboutText = "Bir MS SQL bazasının surətini başqa adla (və ya başqa serverdə) yaratmaq üçün BACKUP / RESTORE WITH MOVE skripti hazırlayır. Test bazası yaratmaq, köçürmə və ya adı dəyişmək üçün ən etibarlı üsuldur.\n\nAlət yalnız SKRİPT yaradır — heç bir bazaya qoşulmur və toxunmur. Skripti nəzərdən keçirib SQL Management Studio-da icra edirsiniz. Mövcud hədəf bazanın üzərinə yazılmaması üçün WITH REPLACE yalnız siz seçəndə əlavə olunur.";

        /// <summary>
        /// These starting values are the same ones Numune restores. Handlers are not attached yet,
        /// so setting them here does not run Build.
        /// </summary>
        private readonly TextBox _srcServer = new TextBox { Text = @"SRV-1C\SQLEXPRESS" };
        private readonly TextBox _srcDb = new TextBox { Text = "ticaret" };
        private readonly TextBox _dstDb = new TextBox { Text = "ticaret_test" };
        private readonly TextBox _bakPath = new TextBox { Text = @"D:\Temp\ticaret_kopya.bak" };
        private readonly TextBox _dataPath = new TextBox { Text = @"D:\SQLData\ticaret_test.mdf" };
        private readonly TextBox _logPath = new TextBox { Text = @"D:\SQLData\ticaret_test_log.ldf" };
        private readonly TextBox _logicalData = new TextBox { Text = "ticaret" };
        private readonly TextBox _logicalLog = new TextBox { Text = "ticaret_log" };
        /// <summary>
        /// Unchecked by default, so the generated RESTORE fails on an existing target instead of
        /// overwriting it.
        /// </summary>
        private readonly CheckBox _replace = new CheckBox { Text = "WITH REPLACE (hədəf baza varsa ÜZƏRİNƏ yaz)", AutoSize = true, ForeColor = Ky.Red };
        private readonly TextBox _script = new TextBox();

        public MainForm() : base("Baza Kopyalama (SQL→SQL)", "BACKUP / RESTORE WITH MOVE skripti — bazaya toxunmur", AboutText)
        {
            Label L(string t) { return new Label { Text = t, ForeColor = Ky.Dark, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }; }
            // Four columns alternate a 150-pixel label with a field taking half of the remaining
            // width. The six rows hold four field pairs, the checkbox and the hint.
            var grid = new TableLayoutPanel { Dock = DockStyle.Top, Height = 290, ColumnCount = 4, Padding = new Padding(0, 8, 0, 4), BackColor = Ky.Back };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150)); grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150)); grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            // Every text change calls Build, so the script follows each keystroke without pressing
            // a button.
            foreach (TextBox t in new[] { _srcServer, _srcDb, _dstDb, _bakPath, _dataPath, _logPath, _logicalData, _logicalLog })
            { t.Font = Ky.UiFont; t.Dock = DockStyle.Fill; t.Margin = new Padding(0, 5, 10, 5); t.TextChanged += (s, e) => Build(); }
            grid.Controls.Add(L("Mənbə server:"), 0, 0); grid.Controls.Add(_srcServer, 1, 0);
            grid.Controls.Add(L("Mənbə baza:"), 2, 0); grid.Controls.Add(_srcDb, 3, 0);
            grid.Controls.Add(L("Hədəf baza adı:"), 0, 1); grid.Controls.Add(_dstDb, 1, 1);
            grid.Controls.Add(L("Yedək (.bak) yolu:"), 2, 1); grid.Controls.Add(_bakPath, 3, 1);
            grid.Controls.Add(L("Yeni .mdf yolu:"), 0, 2); grid.Controls.Add(_dataPath, 1, 2);
            grid.Controls.Add(L("Yeni .ldf yolu:"), 2, 2); grid.Controls.Add(_logPath, 3, 2);
            grid.Controls.Add(L("Məntiqi data adı:"), 0, 3); grid.Controls.Add(_logicalData, 1, 3);
            grid.Controls.Add(L("Məntiqi log adı:"), 2, 3); grid.Controls.Add(_logicalLog, 3, 3);
            _replace.Dock = DockStyle.Fill; _replace.CheckedChanged += (s, e) => Build();
            grid.Controls.Add(_replace, 0, 4); grid.SetColumnSpan(_replace, 4);
            var hint = new Label { Dock = DockStyle.Fill, ForeColor = Ky.Gray, Font = Ky.SubFont, TextAlign = ContentAlignment.MiddleLeft,
                Text = "Məntiqi adları bilmirsinizsə: RESTORE FILELISTONLY FROM DISK='...' ilə öyrənin (skriptə daxil edilib)." };
            grid.Controls.Add(hint, 0, 5); grid.SetColumnSpan(hint, 4);

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40, WrapContents = false };
            bar.Controls.Add(Ky.Btn("Skript yarat", true, (s, e) => Build()));
            // The length check keeps Clipboard.SetText from being called with empty text, which it
            // rejects with an exception.
            bar.Controls.Add(Ky.Btn("Kopyala", false, (s, e) => { if (_script.TextLength > 0) { Clipboard.SetText(_script.Text); Status = "Skript panoya kopyalandı."; } }));
            bar.Controls.Add(Ky.Btn("Nümunə", false, (s, e) => Numune()));

            _script.Multiline = true; _script.ReadOnly = true; _script.ScrollBars = ScrollBars.Both; _script.WordWrap = false;
            _script.Dock = DockStyle.Fill; _script.Font = Ky.Mono; _script.BackColor = Color.White; _script.BorderStyle = BorderStyle.FixedSingle;
            var yl = new Panel { Dock = DockStyle.Top, Height = 3, BackColor = Ky.Yellow };
            var host = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 4, 0, 0) };
            host.Controls.Add(_script); host.Controls.Add(yl);
            // Host, added first, fills the space. Grid, added last, docks first at the top, and
            // the button bar sits beneath it.
            Body.Controls.Add(host); Body.Controls.Add(bar); Body.Controls.Add(grid);
            // The initial Build is needed because the field initialisers ran before any
            // TextChanged handler was attached.
            Build();
            Status = "Sahələri doldurub \"Skript yarat\" basın. Skript yalnız yaradılır — icra sizin əlinizdədir.";
        }

        /// <summary>
        /// Doubles single quotes for use inside N'...' literals. For example, O'Neil becomes
        /// O''Neil.
        /// </summary>
        private static string Q(string s) { return s.Replace("'", "''"); }
        /// <summary>
        /// Doubles closing brackets for use inside [...] identifiers. For example, a]b becomes
        /// [a]]b].
        /// </summary>
        private static string Br(string s) { return s.Replace("]", "]]"); }

        /// <summary>
        /// Reads every field trimmed and writes four steps: a backup of the source, a commented
        /// file-list query, a restore under the new name with both files moved, and a registration
        /// note. Only the text that goes into SQL statements is escaped with Q and Br.
        /// </summary>
        private void Build()
        {
            string srv = _srcServer.Text.Trim(), src = _srcDb.Text.Trim(), dst = _dstDb.Text.Trim();
            string bak = _bakPath.Text.Trim(), mdf = _dataPath.Text.Trim(), ldf = _logPath.Text.Trim();
            string lD = _logicalData.Text.Trim(), lL = _logicalLog.Text.Trim();

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("-- ObleRio Baza Kopyalama — BACKUP / RESTORE WITH MOVE");
            sb.AppendLine("-- Yaradıldı: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + "  ·  oblerio.az");
            sb.AppendLine("-- Mənbə: [" + src + "] (" + srv + ")  →  Hədəf: [" + dst + "]");
            sb.AppendLine("-- Skript yalnız yaradılıb; icra etməzdən əvvəl yolları və məntiqi adları yoxlayın.");
            sb.AppendLine();
            sb.AppendLine("-- 1) Mənbə bazanın tam yedəyini al");
            sb.AppendLine("BACKUP DATABASE [" + Br(src) + "]");
            sb.AppendLine("    TO DISK = N'" + Q(bak) + "'");
            // COPY_ONLY keeps this backup out of the source's normal backup chain, INIT overwrites
            // earlier backup sets in the same file, and STATS = 5 reports progress every five
            // percent.
            sb.AppendLine("    WITH COPY_ONLY, INIT, COMPRESSION, STATS = 5,");
            sb.AppendLine("         NAME = N'" + Q(src) + " - ObleRio kopya';");
            // GO is a batch separator read by client tools, so each step runs as its own batch.
            sb.AppendLine("GO");
            sb.AppendLine();
            sb.AppendLine("-- 2) (Lazımdırsa) yedəkdəki məntiqi fayl adlarını öyrən");
            sb.AppendLine("-- RESTORE FILELISTONLY FROM DISK = N'" + Q(bak) + "';");
            sb.AppendLine("-- Yuxarıdakı sorğunun LogicalName sütununu aşağıdakı MOVE ilə uyğunlaşdırın.");
            sb.AppendLine("GO");
            sb.AppendLine();
            sb.AppendLine("-- 3) Yedəyi yeni ad və yeni fayl yolları ilə bərpa et");
            sb.AppendLine("RESTORE DATABASE [" + Br(dst) + "]");
            sb.AppendLine("    FROM DISK = N'" + Q(bak) + "'");
            // The logical names must equal those stored in the backup, which is why the file-list
            // query above is offered. Each physical path is where the restored file is created.
            sb.AppendLine("    WITH MOVE N'" + Q(lD) + "' TO N'" + Q(mdf) + "',");
            sb.AppendLine("         MOVE N'" + Q(lL) + "' TO N'" + Q(ldf) + "',");
            // Append rather than AppendLine keeps the optional REPLACE on the same line before the
            // closing semicolon. When checked, the line ends "STATS = 5, REPLACE, RECOVERY;".
            sb.Append("         STATS = 5" + (_replace.Checked ? ", REPLACE" : "") + ", RECOVERY;");
            sb.AppendLine();
            sb.AppendLine("GO");
            sb.AppendLine();
            // The warning is written only when REPLACE is off, because that is the case where an
            // existing target makes the restore fail.
            if (!_replace.Checked) sb.AppendLine("-- Qeyd: hədəf baza [" + dst + "] artıq varsa, bərpa xəta verəcək. Üzərinə yazmaq üçün WITH REPLACE qutusunu işarələyin.");
            sb.AppendLine();
            sb.AppendLine("-- 4) 1C üçün: yeni baza SQL seqmentində yaradıldıqdan sonra");
            sb.AppendLine("--    1C klaster konsolunda yeni informasiya bazası kimi qeydiyyata alın (eyni SQL baza adı: " + dst + ").");

            _script.Text = sb.ToString();
            Status = "Skript hazır: [" + src + "] → [" + dst + "]" + (_replace.Checked ? " · WITH REPLACE" : "");
        }

        /// <summary>
        /// Restores the sample values. Each changed field already triggers Build, and the final
        /// call still regenerates the script when nothing changed and no handler fired.
        /// </summary>
        private void Numune()
        {
            _srcServer.Text = @"SRV-1C\SQLEXPRESS"; _srcDb.Text = "ticaret"; _dstDb.Text = "ticaret_test";
            _bakPath.Text = @"D:\Temp\ticaret_kopya.bak"; _dataPath.Text = @"D:\SQLData\ticaret_test.mdf"; _logPath.Text = @"D:\SQLData\ticaret_test_log.ldf";
            _logicalData.Text = "ticaret"; _logicalLog.Text = "ticaret_log"; _replace.Checked = false;
            Build();
        }

        /// <summary>
        /// Capture mode loads the sample input so the screenshot shows a complete script.
        /// </summary>
        protected override void PrepareShot() { Numune(); }
    }

    internal static class Program
    {
        /// <summary>
        /// Windows Forms and the clipboard need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main() { Ky.Run(() => new MainForm()); }
    }
}
