/*
 * xUnit tests that build MainForm in-process, find its controls by their visible text or grid
 * position, set fields, click buttons, and check the generated script and the Status string. The
 * helpers walk the control tree recursively. Field locates an input from the label beside it in a
 * TableLayoutPanel. Tests of the modal About dialog start a timer before opening it, and the
 * timer's tick reads the dialog and closes it. The last test runs the built assembly under mono in
 * screenshot mode and compares each PNG's size with the size measured in-process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObleRio;
using ObleRio.BazaKopyalama;
using Xunit;

public class MainFormTests
{
    // The same start as Ky.Run, so text is measured as in the program.
    static MainFormTests() { Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false); }

    /// <summary>
    /// Yields every descendant depth-first, each control before its children; the root control
    /// itself is not included.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
    /// <summary>
    /// Single throws if no control of type T, or more than one, has exactly this text, so a
    /// duplicated caption fails the test instead of matching one of them.
    /// </summary>
    static T Find<T>(Control f, string text) where T : Control => All(f).OfType<T>().Single(c => c.Text == text);
    /// <summary>
    /// The script box is recognised as the only multiline TextBox; a second one would make Single
    /// throw.
    /// </summary>
    static TextBox Script(Control f) => All(f).OfType<TextBox>().Single(t => t.Multiline);
    static TextBox Field(Control f, string label)
    {
        // The cast requires the label's parent to be a TableLayoutPanel.
        var l = Find<Label>(f, label); var grid = (TableLayoutPanel)l.Parent; var p = grid.GetPositionFromControl(l);
        // The input is taken from the cell to the right of the label in the same row; an empty
        // cell yields null.
        return (TextBox)grid.GetControlFromPosition(p.Column + 1, p.Row);
    }

    [Fact]
    public void StartShowsScriptOfDefaultFields()
    {
        using (var f = new MainForm())
        {
            var s = Script(f).Text;
            Assert.Contains("BACKUP DATABASE [ticaret]", s);
            Assert.Contains("RESTORE DATABASE [ticaret_test]", s);
            Assert.Contains(@"WITH MOVE N'ticaret' TO N'D:\SQLData\ticaret_test.mdf',", s);
            Assert.Contains(@"MOVE N'ticaret_log' TO N'D:\SQLData\ticaret_test_log.ldf',", s);
            Assert.StartsWith("Sahələri doldurub", f.Status);
        }
    }

    [Fact]
    public void ScriptQuotesTrimmedFieldValues()
    {
        using (var f = new MainForm())
        {
            // The values carry spaces, a quote and a bracket. The assertions show trimming, '
            // doubled inside N'...' literals and ] doubled inside [...] names, so " a]b" becomes
            // [a]]b]. Status shows the trimmed names unescaped.
            Field(f, "Mənbə baza:").Text = "  O'Hara ";
            Field(f, "Hədəf baza adı:").Text = " a]b";
            Field(f, "Yedək (.bak) yolu:").Text = @"D:\x'y.bak ";
            var s = Script(f).Text;
            Assert.Contains("BACKUP DATABASE [O'Hara]", s);
            Assert.Contains("NAME = N'O''Hara - ObleRio kopya';", s);
            Assert.Contains("RESTORE DATABASE [a]]b]", s);
            Assert.Contains(@"FROM DISK = N'D:\x''y.bak'", s);
            Assert.Equal("Skript hazır: [O'Hara] → [a]b]", f.Status);
        }
    }

    [Fact]
    public void WithReplaceAddsOptionAndDropsWarning()
    {
        using (var f = new MainForm())
        {
            // Without the checkbox the script carries a "-- Qeyd:" note; Single also requires the
            // form to have exactly one CheckBox.
            Assert.Contains("-- Qeyd:", Script(f).Text);
            All(f).OfType<CheckBox>().Single().Checked = true;
            var s = Script(f).Text;
            Assert.Contains("STATS = 5, REPLACE, RECOVERY;", s);
            Assert.DoesNotContain("-- Qeyd:", s);
            Assert.EndsWith(" · WITH REPLACE", f.Status);
        }
    }

    [Fact]
    public void CopyPutsScriptOnClipboard()
    {
        using (var f = new MainForm())
        {
            f.Show();
            Find<Button>(f, "Kopyala").PerformClick();
            Assert.Equal("Skript panoya kopyalandı.", f.Status);
            // The X11 selection is served by this process's message loop while xclip reads it.
            var p = Process.Start(new ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true });
            while (!p.WaitForExit(20)) Application.DoEvents();
            Assert.Equal(Script(f).Text, p.StandardOutput.ReadToEnd());
            // Regenerating replaces the copy message in Status with the ready message.
            Find<Button>(f, "Skript yarat").PerformClick();
            Assert.Equal("Skript hazır: [ticaret] → [ticaret_test]", f.Status);
        }
    }

    [Fact]
    public void SampleRestoresDefaults()
    {
        using (var f = new MainForm())
        {
            f.Show();
            Field(f, "Mənbə baza:").Text = "x";
            Field(f, "Məntiqi log adı:").Text = "y";
            All(f).OfType<CheckBox>().Single().Checked = true;
            Find<Button>(f, "Nümunə").PerformClick();
            Assert.Equal("ticaret", Field(f, "Mənbə baza:").Text);
            Assert.Equal("ticaret_log", Field(f, "Məntiqi log adı:").Text);
            Assert.Contains("BACKUP DATABASE [ticaret]", Script(f).Text);
            Assert.Contains("MOVE N'ticaret_log' TO", Script(f).Text);
            // The Status line has no " · WITH REPLACE" suffix, so the sample also clears the
            // checkbox set above.
            Assert.Equal("Skript hazır: [ticaret] → [ticaret_test]", f.Status);
        }
    }

    // A WinForms Timer started before the modal dialog opens finds it, reads it and closes it.
    static T WithAbout<T>(Action open, Func<KyAbout, T> read)
    {
        // Stays default if no tick ever finds the dialog.
        T seen = default(T);
        using (var timer = new Timer { Interval = 200 })
        {
            timer.Tick += (s, e) =>
            {
                // Ticks run inside the modal message loop of open(). If the dialog isn't up yet,
                // the tick returns and checks again 200 ms later.
                var about = Application.OpenForms.OfType<KyAbout>().FirstOrDefault();
                if (about == null) return;
                seen = read(about);
                // Closing the dialog ends the modal call, so open() returns and the timer is
                // disposed.
                about.Close();
            };
            timer.Start();
            open();
        }
        return seen;
    }

    [Fact]
    public void AboutButtonOpensDialog()
    {
        using (var f = new MainForm())
        {
            f.Show();
            var texts = WithAbout(() => Find<Button>(f, "ObleRio haqqında").PerformClick(), a => All(a).OfType<Label>().Select(l => l.Text).ToArray());
            Assert.Contains(texts, t => Regex.IsMatch(t, @"^Versiya \d+\.\d+\.\d+ · pulsuz tətbiq$"));
            Assert.Contains(texts, t => t.StartsWith("Bir MS SQL bazasının surətini"));
        }
    }

    [Fact]
    public void ScreenshotModeWritesPngAndExits()
    {
        Size main, about;
        using (var f = new MainForm())
        {
            f.Show();
            main = f.Size;
            about = WithAbout(f.ShowAbout, a => a.Size);
        }
        var stubs = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(stubs.FullName, "stubs", "libdwmapi.so"))) stubs = stubs.Parent;
        // The run with no extra argument captures the main form; the run with --kyabout captures
        // the About dialog.
        foreach (var (args, size) in new[] { ("", main), (" --kyabout", about) })
        {
            var png = Path.Combine(Path.GetTempPath(), "kyshot-" + Guid.NewGuid() + ".png");
            var psi = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" --kyshot=" + png + args) { UseShellExecute = false };
            // The child's native loader searches the stubs folder first.
            psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(stubs.FullName, "stubs");
            using (var p = Process.Start(psi))
            {
                bool exited = p.WaitForExit(60000);
                // A hung child is killed before the assertion fails, so it doesn't outlive the
                // test.
                if (!exited) p.Kill();
                Assert.True(exited);
            }
            // The PNG's pixel size must equal the size measured in-process. A failed assertion
            // skips the delete and leaves the file.
            using (var img = Image.FromFile(png)) Assert.Equal(size, img.Size);
            File.Delete(png);
        }
    }
}
