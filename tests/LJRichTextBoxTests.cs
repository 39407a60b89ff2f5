/*
 * Tests drive a real LJRichTextBox hosted on a shown Form and inspect its text and per-character
 * styling through the public RichTextBox API. Helpers read colour and weight by selecting one
 * character at a time. The tests cover placeholder highlighting and how it reacts to edits, font
 * changes, custom and invalid patterns, regex filtering, InsertText, and the context menu's edit
 * and variable commands.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Box = LJRichTextBox.LJRichTextBox;

// One X display and one clipboard: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LJRichTextBox.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets a
    /// fresh form and box; disposing the form also disposes the box it contains.
    /// </summary>
    public class LJRichTextBoxTests : IDisposable
    {
        readonly Form form = new Form();
        readonly Box box = new Box();

        public LJRichTextBoxTests()
        {
            form.Controls.Add(box);
            // Mono drops character formatting applied before the control's handle exists.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>True when every character of the span is of the given colour, bold or not.</summary>
        bool Styled(int start, int length, Color color, bool bold = true)
        {
            // Moves the selection while reading, so callers must set it again afterwards; a zero
            // length returns true.
            for (int i = start; i < start + length; i++)
            {
                box.Select(i, 1);
                // Colours are compared through ToArgb because Color equality also compares names,
                // and a known colour differs from the same ARGB value read back from the control.
                if (box.SelectionFont.Bold != bold || box.SelectionColor.ToArgb() != color.ToArgb())
                    return false;
            }
            return true;
        }

        /// <summary>True when every character of the span is regular black.</summary>
        bool Plain(int start, int length)
        {
            // Assumes the box's default text is black and not bold.
            return Styled(start, length, Color.Black, false);
        }

        /// <summary>Raises the context menu's ItemClicked for the named item, as a mouse click does.</summary>
        void ClickMenu(string name)
        {
            ContextMenuStrip strip = box.ContextMenuStrip;
            // OnItemClicked is protected, so it is invoked through reflection to run the strip's
            // ItemClicked handlers without showing the menu.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(strip.Items[name]) });
        }

        [Fact]
        public void PlaceholdersAreHighlightedAndLoseItWhenTheyStopMatching()
        {
            // Offsets: "a " puts the 12-character {-Page.Url-} at 2 to 14, " b " puts the
            // 10-character {-var.Id-} at 17, and " c " puts the 12-character {-Sys.TS10-} at 30.
            box.Text = "a {-Page.Url-} b {-var.Id-} c {-Sys.TS10-}";

            Assert.True(Styled(2, 12, Color.Green));
            Assert.True(Styled(17, 10, Color.Green));
            Assert.True(Styled(30, 12, Color.Green));
            Assert.True(Plain(0, 2) && Plain(14, 3) && Plain(27, 3));

            // Deleting the closing brace of {-Page.Url-}.
            box.Select(13, 1);
            // Removing the brace leaves "{-Page.Url-", 11 characters, so the first 16 characters
            // are plain and {-var.Id-} moves from 17 to 16.
            box.SelectedText = "";

            Assert.Equal("a {-Page.Url- b {-var.Id-} c {-Sys.TS10-}", box.Text);
            Assert.True(Plain(0, 16));
            Assert.True(Styled(16, 10, Color.Green));
        }

        [Fact]
        public void HighlightingKeepsAFontSetAfterConstruction()
        {
            // The size is checked on a plain character and a highlighted one to show both keep the
            // new font.
            box.Font = new Font(box.Font.FontFamily, 14f);
            box.Text = "a {-Page.Url-}";

            Assert.True(Styled(2, 12, Color.Green));
            box.Select(0, 1);
            Assert.Equal(14f, box.SelectionFont.Size);
            box.Select(2, 1);
            Assert.Equal(14f, box.SelectionFont.Size);
        }

        [Fact]
        public void CustomPatternReplacesTheDefault()
        {
            box.AutoHighLightText = @"\[\w+\]";
            // "[id]" is the 4 green characters; the following 13 characters, a space and
            // {-Page.Url-}, stay plain because the default pattern no longer applies.
            box.Text = "[id] {-Page.Url-}";

            Assert.True(Styled(0, 4, Color.Green));
            Assert.True(Plain(4, 13));
        }

        [Fact]
        public void NothingIsHighlightedWhenAutoHighLightIsOff()
        {
            box.AutoHighLight = false;
            box.Text = "{-Page.Url-}";

            Assert.True(Plain(0, 12));
        }

        [Fact]
        public void InvalidPatternLeavesTextAndStylingAsTheyWere()
        {
            box.Text = "{-Page.Url-}";
            // "(" is not a valid regular expression; typing after it must leave both the text and
            // the earlier highlight untouched.
            box.AutoHighLightText = "(";
            box.Select(12, 0);
            box.SelectedText = "x";

            Assert.Equal("{-Page.Url-}x", box.Text);
            Assert.True(Styled(0, 12, Color.Green));
        }

        [Fact]
        public void RegexValidateKeepsOnlyTheMatches()
        {
            box.RegexValidate = true;
            box.RegexValidateText = @"\d";
            // With the pattern \d only the matches are kept: "a1b2" becomes "12".
            box.Text = "a1b2";

            Assert.Equal("12", box.Text);
        }

        [Fact]
        public void InsertTextInsertsAtTheCaret()
        {
            box.Text = "ab";
            box.Select(1, 0);
            // Each insertion goes in at the caret and leaves the caret after it, so X lands at 1
            // and Y after X, giving "aXYb" with 'a' and 'X' plain.
            box.InsertText("X");
            box.InsertText("Y", Color.Red);

            Assert.Equal("aXYb", box.Text);
            Assert.True(Plain(0, 2));
            // The text after the span is not checked: Mono spreads the colour of a one-character
            // selection to the character that follows it.
            Assert.True(Styled(2, 1, Color.Red));
        }

        [Fact]
        public void ContextMenuEditCommandsEditTheText()
        {
            // Showing the menu proves it can be displayed and has 10 top-level items.
            box.ContextMenuStrip.Show(box, 0, 0);
            Assert.True(box.ContextMenuStrip.Visible);
            Assert.Equal(10, box.ContextMenuStrip.Items.Count);
            box.ContextMenuStrip.Close();

            box.Text = "one two";
            box.Select(3, 4);
            // Selection (3,4) covers " two", so deleting it leaves "one".
            ClickMenu("menuItemDel");
            Assert.Equal("one", box.Text);

            ClickMenu("menuItemUndo");
            Assert.Equal("one two", box.Text);

            // Pasting text that the control itself copied goes through Mono's RTF, which adds a
            // line break, so what is cut or copied is read, and what is pasted is set, as plain text.
            box.Select(0, 4);
            ClickMenu("menuItemCut");
            Assert.Equal("two", box.Text);
            Assert.Equal("one ", Clipboard.GetText());

            box.Select(0, 2);
            ClickMenu("menuItemCopy");
            Assert.Equal("tw", Clipboard.GetText());

            // Pasting "one " at the start restores "one two".
            Clipboard.SetText("one ");
            box.Select(0, 0);
            ClickMenu("menuItemPaste");
            Assert.Equal("one two", box.Text);

            ClickMenu("menuItemSelectAll");
            Assert.Equal(box.Text, box.SelectedText);
        }

        [Fact]
        public void VariableItemsInsertTheirPlaceholderAtTheCaret()
        {
            string[] placeholders =
            {
                "{-Page.Url-}", "{-Page.Referer-}", "{-Page.Title-}", "{-Page.Html-}", "{-Page.Cookie-}",
                "{-Page.UserAgent-}", "{-Sys.TS10-}", "{-Sys.TS13-}", "{-Sys.AppPath-}", "{-Sys.DesktopPath-}"
            };
            // Drop-down items are gathered in order, web variables then system variables, matching
            // the placeholder array; OfType skips non-menu items such as separators.
            var items = new[] { "menuItemWBVar", "menuItemSysVar" }
                .SelectMany(name => ((ToolStripMenuItem)box.ContextMenuStrip.Items[name]).DropDownItems.OfType<ToolStripMenuItem>())
                .ToArray();

            Assert.Equal(placeholders.Length, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                // The text and caret are reset on each pass so every item's insertion is checked
                // on its own.
                box.Text = "ab";
                box.Select(1, 0);
                items[i].PerformClick();
                Assert.Equal("a" + placeholders[i] + "b", box.Text);
            }
        }
    }
}
