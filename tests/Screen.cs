using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>What the screen tests share: a form submitted as a browser would, tree nodes by text, and SQL.</summary>
    public static class Screen
    {
        /// <summary>Name prefix of the controls inside the master page's ContentPlaceHolder1.</summary>
        public const string P = "ctl00$ContentPlaceHolder1$";

        /// <summary>
        /// Posts the page's form with what a browser sends (enabled text boxes, ticked check boxes, selected
        /// options, hidden fields) plus the given name/value pairs; a null value leaves that field out.
        /// Names without '$' or '_cs_' get the content prefix.
        /// </summary>
        public static string Submit(Browser b, params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(b.Html, "<input[^>]*>"))
            {
                string tag = m.Value, type = Attr(tag, "type");
                // As in a browser, disabled and unnamed inputs are not sent.
                if (tag.Contains("disabled=\"disabled\"") || Attr(tag, "name") == "") continue;
                // Hidden fields are added by Browser.Post. Buttons are sent only when clicked,
                // through Click.
                if (type == "text" || (type == "checkbox" && tag.Contains("checked=\"checked\"")))
                    form[Attr(tag, "name")] = type == "checkbox" ? "on" : Attr(tag, "value");
            }
            foreach (Match m in Regex.Matches(b.Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                if (m.Value.Contains("disabled=\"disabled\"")) continue;
                // Only a select with an option marked selected is sent. The pattern expects
                // selected to come before value.
                Match o = Regex.Match(m.Groups[1].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (o.Success) form[Attr(m.Value, "name")] = HttpUtility.HtmlDecode(o.Groups[1].Value);
            }
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                // Names starting with "__", such as __EVENTTARGET, are sent as given.
                string name = nameValues[i].StartsWith("__") || nameValues[i].Contains("$") || nameValues[i].Contains("_cs_") ? nameValues[i] : P + nameValues[i];
                // nameValues must come in pairs; an odd count runs past the end of the array.
                if (nameValues[i + 1] == null) form.Remove(name); else form[name] = nameValues[i + 1];
            }
            return b.Post(form);
        }

        /// <summary>Clicks a button (name without prefix, its text).</summary>
        public static string Click(Browser b, string button, string text, params string[] nameValues)
        {
            // The button goes last, so its name and text override any pair with the same name.
            List<string> all = new List<string>(nameValues) { button, text };
            return Submit(b, all.ToArray());
        }

        /// <summary>Raises a control's postback event (a TreeView node, a GridView command, an AutoPostBack).</summary>
        public static string Event(Browser b, string control, string argument, params string[] nameValues)
        {
            // The target gets the prefix here, because names starting with "__" are never
            // prefixed.
            List<string> all = new List<string>(nameValues) { "__EVENTTARGET", P + control, "__EVENTARGUMENT", argument };
            return Submit(b, all.ToArray());
        }

        /// <summary>Selects the node of a TreeView shown with this text.</summary>
        public static string SelectNode(Browser b, string tree, string text)
        {
            return Event(b, tree, NodeArgument(b.Html, tree, text));
        }

        /// <summary>The select argument ("sel|0_1") of the node of a TreeView shown with this text.</summary>
        public static string NodeArgument(string html, string tree, string text)
        {
            // Matches the TreeView link, whose quotes are rendered as &#39;; when several nodes
            // share the text, the first in the page wins.
            Match m = Regex.Match(html, "__doPostBack\\(&#39;ctl00\\$ContentPlaceHolder1\\$" + tree + "&#39;,&#39;(sel\\|[0-9_]+)&#39;\\)\">" + Regex.Escape(text) + "</a>");
            Assert.True(m.Success, "no node " + text + " in " + tree);
            return m.Groups[1].Value;
        }

        /// <summary>The text of a label of the content area.</summary>
        public static string Label(string html, string id)
        {
            // Matches only labels with plain text and no markup inside.
            return HttpUtility.HtmlDecode(Regex.Match(html, "<span id=\"ctl00_ContentPlaceHolder1_" + id + "\"[^>]*>([^<]*)</span>").Groups[1].Value);
        }

        /// <summary>Whether the last page shows a button of the content area enabled.</summary>
        public static bool Enabled(string html, string button)
        {
            // A button missing from the page counts as enabled, since an empty match contains no
            // disabled attribute.
            return !Regex.Match(html, "<input[^>]*name=\"" + Regex.Escape(P + button) + "\"[^>]*>").Value.Contains("disabled=\"disabled\"");
        }

        /// <summary>A browser signed in (remember-me cookie) as a new user of t, granted the page (a sysMenu path) to modify and delete but not to add.</summary>
        internal static Browser UserWithoutAddRight(TestRows t, string path)
        {
            Guid user = t.User(null, null);
            // Grants modify and delete but not add, to the user's own id with Control_Type 'U'.
            Exec("INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type, Modify_Flag, Delete_Flag) SELECT Function_ID, @p0, 'U', 1, 1 FROM sysMenu WHERE Path = @p1", user, path);
            t.UndoSql("DELETE FROM sysPermission WHERE Control_ID = @C", "@C", user);
            return new Browser(Site.LoginInfo("u" + t.Sfx, "x"));
        }

        /// <summary>Runs SQL on the program's database (TestRows.Db) with parameters @p0, @p1, ...</summary>
        public static DataTable Sql(string sql, params object[] args)
        {
            return Db(args).DBExecuteDataTable(sql);
        }

        public static void Exec(string sql, params object[] args)
        {
            Db(args).ExecuteNonQuery(sql);
        }

        static DBAccess Db(object[] args)
        {
            // Arguments pair up with their names, for example ("x", 5) gives "@p0", "x", "@p1", 5.
            return TestRows.Db(args.SelectMany((a, i) => new[] { "@p" + i, a }).ToArray());
        }

        static string Attr(string tag, string name)
        {
            return HttpUtility.HtmlDecode(Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"").Groups[1].Value);
        }
    }
}
