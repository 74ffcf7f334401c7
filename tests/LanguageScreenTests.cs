/*
 * Drives the languages page by posting image-button clicks and GridView events, then checks
 * sysLanguageList and the returned HTML. Grid and Row parse the rendered grid with regular
 * expressions, so they rely on each row's order of cells: check box, the 修改 select link, then the
 * culture value. Culture values get a short GUID suffix and are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Screen;

namespace Tests
{
    /// <summary>Languages screen /Sys/S003.aspx (sysLanguage), through its own buttons.</summary>
    public class LanguageScreenTests
    {
        const string Page = "/Sys/S003.aspx";

        static string Text(string culture)
        {
            var dt = Sql("SELECT CultureText FROM sysLanguageList WHERE CultureValue = @p0", culture);
            return dt.Rows.Count == 0 ? null : (string)dt.Rows[0][0];
        }

        static string Save(Browser b, string value, string text)
        {
            // Image buttons post their click coordinates as name.x and name.y; sending them counts
            // as clicking the button.
            Click(b, "btnAdd.x", "1", "btnAdd.y", "1");
            return Click(b, "btnSave", "儲存", "txtCultureValue", value, "txtCultureText", text);
        }

        /// <summary>The culture values of the grid, top to bottom.</summary>
        static List<string> Grid(string html)
        {
            // &#39; is the HTML-encoded apostrophe inside each row's postback link; the capture is
            // the cell just after the 修改 link.
            return Regex.Matches(html, "&#39;Select\\$\\d+&#39;\\)\">修改</a></td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>The grid row's argument "Select$n" and check box name of a culture.</summary>
        static string Row(string html, string culture, out string checkBox)
        {
            // Group 1 is the check box's posted name, to send as "on"; group 2 is the "Select$n"
            // argument passed to Event.
            Match m = Regex.Match(html, "name=\"([^\"]*CheckBox1)\" />\\s*</td><td><a href=\"javascript:__doPostBack\\(&#39;[^&]*&#39;,&#39;(Select\\$\\d+)&#39;\\)\">修改</a></td><td>" + Regex.Escape(culture) + "</td>");
            Assert.True(m.Success, "no row " + culture);
            checkBox = m.Groups[1].Value;
            return m.Groups[2].Value;
        }

        [Fact]
        public void AddEditSortAndDeleteChecked()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            string v1 = "a" + id, v2 = "b" + id;
            try
            {
                Browser b = Browser.Admin();
                b.Get(Page);
                // The prefixes "a" and "b" make v1 sort before v2, and both before "zh-TW" in
                // ascending order.
                Save(b, v1, "Lang " + id);
                Save(b, v2, "Zeta " + id);
                Assert.Equal("Lang " + id, Text(v1));
                Assert.Contains("<td>" + v2 + "</td>", b.Html);

                Event(b, "GridView1", Row(b.Html, v1, out _));
                Assert.Contains("value=\"Lang " + id + "\"", b.Html);
                // The "&" tests that the text round-trips through HTML encoding.
                Click(b, "btnSave", "儲存", "txtCultureText", "Edited & " + id);
                Assert.Equal("Edited & " + id, Text(v1));
                // saved again as the row shows it: the text itself, not its HTML form
                Event(b, "GridView1", Row(b.Html, v1, out _));
                // Saving without a new text resends the box's shown value, which must store
                // "Edited & ...", not "&amp;".
                Click(b, "btnSave", "儲存");
                Assert.Equal("Edited & " + id, Text(v1));

                List<string> grid = Grid(b.Html);   // CultureValue ascending at first, descending after the header's second click
                Assert.True(grid.IndexOf(v1) < grid.IndexOf(v2) && grid.IndexOf(v2) < grid.IndexOf("zh-TW"), string.Join(",", grid));
                Event(b, "GridView1", "Sort$CultureValue");
                Event(b, "GridView1", "Sort$CultureValue");
                grid = Grid(b.Html);
                // After the second sort event the order is reversed: zh-TW, then v2, then v1.
                Assert.True(grid.IndexOf("zh-TW") < grid.IndexOf(v2) && grid.IndexOf(v2) < grid.IndexOf(v1), string.Join(",", grid));
                Assert.Contains("▼", b.Html);

                Row(b.Html, v1, out string cb1);
                Row(b.Html, v2, out string cb2);
                // One delete click removes every checked row.
                Click(b, "btnDel.x", "1", "btnDel.y", "1", cb1, "on", cb2, "on");
                Assert.Null(Text(v1));
                Assert.Null(Text(v2));
                Assert.DoesNotContain("<td>" + v1 + "</td>", b.Html);
                Assert.Equal("繁體中文", Text("zh-TW"));
            }
            finally
            {
                Exec("DELETE FROM sysLanguageList WHERE CultureValue IN (@p0, @p1)", v1, v2);
            }
        }

        [Fact]
        public void RefusesBlankOrDuplicateEntriesAndDeletingCulturesInUse()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            string used = "u" + id, free = "f" + id;
            try
            {
                Browser b = Browser.Admin();
                b.Get(Page);
                Assert.Contains("請輸入語系代碼", Save(b, "", "Blank " + id));
                Assert.Contains("請輸入語系名稱", Save(b, free, ""));
                Assert.Null(Text(free));
                // Counts rows with an empty value or the blank test's text, to show neither
                // refused entry was stored.
                Assert.Equal(0, Sql("SELECT COUNT(1) FROM sysLanguageList WHERE CultureValue = '' OR CultureText = @p0", "Blank " + id).Rows[0][0]);
                Assert.Contains("alert('語系代碼重複');", Save(b, "zh-TW", "Other " + id));
                Assert.Equal("繁體中文", Text("zh-TW"));

                Save(b, used, "Used " + id);
                Save(b, free, "Free " + id);
                // A row in sysLanguageCulture marks the culture as in use.
                Exec("INSERT INTO sysLanguageCulture (CultureValue) VALUES (@p0)", used);
                Row(b.Html, used, out string cbUsed);
                Row(b.Html, free, out string cbFree);
                // The in-use culture stays and is named in the alert, while the free one checked
                // with it is still deleted.
                Assert.Contains("alert('" + used + " 使用中，無法刪除');", Click(b, "btnDel.x", "1", "btnDel.y", "1", cbUsed, "on", cbFree, "on"));
                Assert.Equal("Used " + id, Text(used));
                Assert.Null(Text(free));
            }
            finally
            {
                Exec("DELETE FROM sysLanguageCulture WHERE CultureValue = @p0", used);
                // The LIKE also removes rows stored under other values whose text ends with the
                // suffix, such as "Other " + id.
                Exec("DELETE FROM sysLanguageList WHERE CultureValue IN (@p0, @p1) OR CultureText LIKE @p2", used, free, "% " + id);
            }
        }
    }
}
