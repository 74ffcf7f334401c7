/*
 * Tests two logging paths: Log.WriteEntry appends timestamped lines to a per-day file, and
 * Log.LogtoDB inserts a NotifyQueue row. The log file is never cleared. Added counts the lines
 * before an action and returns only those after it, so earlier entries don't matter. The database
 * test tags its rows with a unique subject and deletes them in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>Log.WriteEntry (the day's file under ~/Log) and Log.LogtoDB (a NotifyQueue row).</summary>
    public class LogTests : IDisposable
    {
        static readonly string LogDir = Path.Combine(Site.AppDir, "Log");

        public LogTests() { Site.Context("Sys/SysPageError.aspx"); }

        public void Dispose() { HttpContext.Current = null; }

        static string Day()
        {
            DateTime now = DateTime.Now;
            // Expected layout: Log/<year>/<month>/<yyyyMMdd>.txt under the app directory.
            return Path.Combine(LogDir, now.ToString("yyyy"), now.ToString("MM"), now.ToString("yyyyMMdd") + ".txt");
        }

        /// <summary>The lines that the action adds to the day's log (other tests' work may have written there before).</summary>
        static string[] Added(Action action)
        {
            // If the day's file doesn't exist yet, nothing is skipped, and every line read
            // afterwards counts as added.
            int before = File.Exists(Day()) ? File.ReadAllLines(Day()).Length : 0;
            action();
            return File.ReadAllLines(Day()).Skip(before).ToArray();
        }

        /// <summary>
        /// Each line must begin with this stamp: the date with slashes, the time to milliseconds,
        /// then one space before the account.
        /// </summary>
        const string Stamp = @"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} ";

        [Fact]
        public void WriteEntryAppendsTheMessageWithTheSignedInAccount()
        {
            // The account comes from the session key "Acunt", so lines read "<stamp> admin
            // <message>".
            HttpContext.Current.Session["Acunt"] = "admin";
            string[] lines = Added(() => { Log.WriteEntry("first"); Log.WriteEntry("second"); });
            Assert.Equal(2, lines.Length);
            Assert.Matches(Stamp + "admin first$", lines[0]);
            Assert.Matches(Stamp + "admin second$", lines[1]);
        }

        [Fact]
        public void WriteEntryWithoutAnAccountWritesOtherError()
        {
            // With no account in the session, Other_Error takes its place.
            Assert.Matches(Stamp + "Other_Error no one$", Assert.Single(Added(() => Log.WriteEntry("no one"))));
        }

        // requests that fail at the same time each get their line
        [Fact]
        public void EntriesWrittenAtTheSameTimeAreAllKept()
        {
            HttpContext context = HttpContext.Current;
            // Each iteration sets HttpContext.Current itself so every worker thread writes under
            // the test's request. All 200 lines must appear, none lost or merged.
            string[] lines = Added(() => System.Threading.Tasks.Parallel.For(0, 200, i => { HttpContext.Current = context; Log.WriteEntry("together " + i); }));
            Assert.Equal(200, lines.Count(l => Regex.IsMatch(l, Stamp + "Other_Error together \\d+$")));
        }

        static DataTable Queued(string subject)
        {
            DBAccess db = new DBAccess();
            db.AddParameter("@Subject", subject);
            return db.DBExecuteDataTable("SELECT ref, MailTo, Content1 FROM NotifyQueue WHERE Subject = @Subject");
        }

        static void Dequeue(string subject)
        {
            DBAccess db = new DBAccess();
            db.AddParameter("@Subject", subject);
            db.ExecuteNonQuery("DELETE FROM NotifyQueue WHERE Subject = @Subject");
        }

        [Fact]
        public void LogtoDBQueuesAMailToTheSystemMailFromTheAccount()
        {
            // The GUID keeps this test's rows apart from anything else in the shared queue table.
            string subject = "LogTests " + Guid.NewGuid(), anonymous = subject + " anonymous";
            try
            {
                // Padded with spaces, yet ref comes back as "admin", so the account is trimmed.
                // MailTo is expected to be the system mail address.
                HttpContext.Current.Session["Acunt"] = " admin ";
                Assert.Equal(1, Log.LogtoDB(subject, "body"));
                DataRow row = (DataRow)Assert.Single(Queued(subject).Rows);
                Assert.Equal(new object[] { "admin", "admin@localhost", "body" }, row.ItemArray);

                HttpContext.Current.Session.Remove("Acunt");
                Assert.Equal(1, Log.LogtoDB(anonymous, "body"));
                // Without an account, ref holds a single space rather than null or an empty
                // string.
                Assert.Equal(" ", ((DataRow)Assert.Single(Queued(anonymous).Rows))["ref"]);
            }
            finally
            {
                // Runs even when an assertion fails, so no queued rows are left behind.
                Dequeue(subject);
                Dequeue(anonymous);
            }
        }
    }
}
