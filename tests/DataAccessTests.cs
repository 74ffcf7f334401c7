using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using eAIWeb.BO;
using Xunit;
using MobileMenuPO = eAIWeb.Mobile.BO.MenuPO;

namespace Tests
{
    /// <summary>DBAccess (transactions, server time) and the ERP look-ups through SybaseAccess (stubs/OleDb, ERP catalog).</summary>
    public class DataAccessTests
    {
        // no request: the settings are read as the hosted site's (the first read needs a request to have been made once)
        public DataAccessTests() { HttpContext.Current = null; }

        /// <summary>
        /// This counts through a new DBAccess, outside the test's open transaction.
        /// </summary>
        static int Queued(string subject)
        {
            return (int)TestRows.Scalar("SELECT COUNT(1) FROM NotifyQueue WHERE Subject = @S", "@S", subject);
        }

        [Fact]
        public void TransactionCommitsAllOrRollsBackOnAFailingStatement()
        {
            // a failing statement logs through Log.WriteEntry, which needs a request
            Site.Context();
            // A unique subject keeps the count free of rows from other runs.
            string subject = "DataAccessTests " + Guid.NewGuid();
            const string insert = "INSERT INTO NotifyQueue (ID, Subject) VALUES (NEWID(), @S)";
            try
            {
                DBAccess db = new DBAccess();
                // The one @S parameter serves every statement below, including the failing one.
                db.AddParameter("@S", subject);
                db.BeginTransaction();
                Assert.Equal(1, db.ExecuteNonQuery(insert));
                Assert.Equal(1, db.ExecuteNonQuery(insert));
                db.Commit();
                // Both inserts become visible only together, at Commit: 2.
                Assert.Equal(2, Queued(subject));

                db.BeginTransaction();
                Assert.Equal(1, db.ExecuteNonQuery(insert));
                // The failing statement throws, and the insert just before it is undone with it,
                // so the count stays 2, not 3.
                Assert.Throws<SqlException>(() => db.ExecuteNonQuery("INSERT INTO NoSuchTable (ID) VALUES (@S)"));
                Assert.Equal(2, Queued(subject));
            }
            finally
            {
                // This runs even when an assertion fails, so no queued rows stay in the shared
                // table.
                TestRows.Exec("DELETE FROM NotifyQueue WHERE Subject = @S", "@S", subject);
                // the failure's log line (LogTests reads that folder's file)
                string log = System.IO.Path.Combine(Site.AppDir, "Log");
                if (System.IO.Directory.Exists(log)) System.IO.Directory.Delete(log, true);
                // Resets the request made by Site.Context, so later tests read settings as the
                // hosted site's again.
                HttpContext.Current = null;
            }
        }

        // LicenseInfo compares it with the licence period
        [Fact]
        public void ServerDateTimeIsNow()
        {
            DateTime server = new DBAccess().GetServerDateTime();
            // Two minutes either way allow for clock drift between this machine and the database
            // server.
            Assert.InRange(server, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(2));
        }

        static string[] Users(DataTable dt)
        {
            // Trimmed and sorted, so the comparison ignores padding and row order.
            return dt.Rows.Cast<DataRow>().Select(r => r["user_id"].ToString().Trim()).OrderBy(s => s).ToArray();
        }

        // rows of stubs/SqlServer/ERP.sql
        [Fact]
        public void ErpUsersAreFoundByNamesIdAndGroup()
        {
            // no filter: all; a part of the id or of a name
            Assert.Equal(new[] { "E001", "E002", "E003", "E004" }, Users(MobileMenuPO.getErpUser("", "", "", "")));
            // A part of the id matches: "002" finds only E002.
            Assert.Equal(new[] { "E002" }, Users(MobileMenuPO.getErpUser("", "", "002", "")));
            Assert.Equal(new[] { "E001" }, Users(MobileMenuPO.getErpUser("Chen", "", "", "")));
            DataRow row = MobileMenuPO.getErpUser("", "Bob", "", "").Rows.Cast<DataRow>().Single();
            // The columns come in the order id, then the two names.
            Assert.Equal(new object[] { "E002", "Lin", "Bob" }, row.ItemArray.Select(v => v.ToString().Trim()));
            // a part of a group name: the members of the groups named so, each once (the =* outer joins); a group without members: none
            Assert.Equal(new[] { "E001", "E002" }, Users(MobileMenuPO.getErpUser("", "", "", "Sales")));
            // "s" matches more than one group name, yet each member appears only once.
            Assert.Equal(new[] { "E001", "E002", "E003" }, Users(MobileMenuPO.getErpUser("", "", "", "s")));
            // Audit is a group (see getERPGroup below) with no members, so it yields no rows.
            Assert.Empty(MobileMenuPO.getErpUser("", "", "", "Audit").Rows);

            Assert.Equal(new[] { "Audit", "Information Systems", "Sales" }, MobileMenuPO.getERPGroup().Rows.Cast<DataRow>().Select(r => r["name"].ToString().Trim()));
            Assert.True(MobileMenuPO.checkErpUser("E003"));
            Assert.False(MobileMenuPO.checkErpUser("E999"));
        }
    }

    /// <summary>Rows a test puts in the shared database, removed again (last first) on Dispose.</summary>
    sealed class TestRows : IDisposable
    {
        /// <summary>
        /// Eight hex characters of a new Guid go into names and accounts, so rows of concurrent
        /// tests in the shared database don't collide.
        /// </summary>
        public readonly string Sfx = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Each entry is { sql, nameValues }; Dispose runs them newest first.
        /// </summary>
        readonly List<object[]> undo = new List<object[]>();

        /// <summary>
        /// nameValues come as name, value pairs; an odd count throws IndexOutOfRangeException. A
        /// null value is sent as DBNull.Value, so the column gets SQL NULL.
        /// </summary>
        public static DBAccess Db(params object[] nameValues)
        {
            DBAccess db = new DBAccess();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                db.AddParameter((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            }
            return db;
        }

        public static int Exec(string sql, params object[] nameValues) { return Db(nameValues).ExecuteNonQuery(sql); }

        public static object Scalar(string sql, params object[] nameValues) { return Db(nameValues).DBExecuteScalar(sql); }

        public static DataTable Table(string sql, params object[] nameValues) { return Db(nameValues).DBExecuteDataTable(sql); }

        /// <summary>Ids of a column, upper case, sorted (Guid columns and string ids compare alike).</summary>
        public static string[] Ids(DataTable dt, string column = "Function_ID")
        {
            // Upper case, so Guid.ToString's lower case and ids read as text compare equal.
            return dt.Rows.Cast<DataRow>().Select(r => r[column].ToString().ToUpper()).OrderBy(s => s).ToArray();
        }

        public static string[] Ids(params Guid[] ids)
        {
            return ids.Select(g => g.ToString().ToUpper()).OrderBy(s => s).ToArray();
        }

        /// <summary>Deletes the rows of table whose column holds value, on Dispose.</summary>
        public void Undo(string table, string column, object value)
        {
            // Table and column go into the statement text; only the value is a parameter.
            UndoSql(string.Format("DELETE FROM {0} WHERE {1} = @V", table, column), "@V", value);
        }

        /// <summary>Runs a statement on Dispose.</summary>
        public void UndoSql(string sql, params object[] nameValues)
        {
            undo.Add(new object[] { sql, nameValues });
        }

        Guid Insert(string table, string key, string columns, params object[] nameValues)
        {
            Guid id = Guid.NewGuid();
            string[] cols = columns.Split(',');
            Exec(string.Format("INSERT INTO {0} ({1},{2}) VALUES (@ID,{3})", table, key, columns, string.Join(",", cols.Select(c => "@" + c.Trim()))),
                new object[] { "@ID", id }.Concat(nameValues).ToArray());
            // The undo is recorded only after the insert succeeds, so a failed insert leaves
            // nothing to delete.
            Undo(table, key, id);
            return id;
        }

        public Guid Group(Guid? parent = null, string name = null)
        {
            // A null parent stores NULL and makes a top-level group.
            return Insert("sysGroup", "Group_ID", "Group_Name,Parent_Group_ID", "@Group_Name", name ?? "G" + Sfx, "@Parent_Group_ID", parent);
        }

        public Guid Role(Guid? parent = null, string name = null)
        {
            return Insert("sysRole", "Role_ID", "Role_Name,Parent_Role_ID", "@Role_Name", name ?? "R" + Sfx, "@Parent_Role_ID", parent);
        }

        /// <summary>
        /// Group and role may be null (no group or role). By default the user is on work, with
        /// account "u" + Sfx and password "x" as stored text.
        /// </summary>
        public Guid User(Guid? group, Guid? role, string acunt = null, string password = "x", bool onWork = true, string name = null)
        {
            return Insert("sysUser", "ID", "Name,Acunt,Password,Group_ID,Role_ID,On_Work_Flag",
                "@Name", name ?? "U" + Sfx, "@Acunt", acunt ?? "u" + Sfx, "@Password", password, "@Group_ID", group, "@Role_ID", role, "@On_Work_Flag", onWork);
        }

        /// <summary>A row of sysMenu (MenuM when mobile); no path makes a folder.</summary>
        public Guid Menu(string name, Guid? parent = null, string path = null, bool mobile = false, int seq = 0)
        {
            return Insert(mobile ? "MenuM" : "sysMenu", "Function_ID", "Name,Parent_ID,Path,Seq", "@Name", name, "@Parent_ID", parent, "@Path", path, "@Seq", seq);
        }

        /// <summary>Grants a menu to a user, group or role (type U, G, R) in sysPermission (PermissionM when mobile).</summary>
        public void Grant(Guid menu, Guid control, string type, bool mobile = false)
        {
            if (mobile)
            {
                Exec("INSERT INTO PermissionM (Function_ID, Control_ID, Control_Type) VALUES (@F, @C, @T)", "@F", menu, "@C", control, "@T", type);
                // The grant is removed by menu and control only, whatever the type.
                UndoSql("DELETE FROM PermissionM WHERE Function_ID = @F AND Control_ID = @C", "@F", menu, "@C", control);
            }
            else
            {
                // Only New_Flag is set; the other flags take the column defaults, which AuthTests
                // expects to be false.
                Exec("INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type, New_Flag) VALUES (@F, @C, @T, 1)", "@F", menu, "@C", control, "@T", type);
                UndoSql("DELETE FROM sysPermission WHERE Function_ID = @F AND Control_ID = @C", "@F", menu, "@C", control);
            }
        }

        /// <summary>A menu name's text in a language (sysLanguageMenu).</summary>
        public void Translate(string key, string culture, string text)
        {
            Exec("INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (@K, @C, @T)", "@K", key, "@C", culture, "@T", text);
            UndoSql("DELETE FROM sysLanguageMenu WHERE KeyValue = @K AND CultureValue = @C", "@K", key, "@C", culture);
        }

        public void Dispose()
        {
            // Newest first, so grants and users go before the menus, groups and roles they refer
            // to.
            for (int i = undo.Count - 1; i >= 0; i--)
            {
                Exec((string)undo[i][0], (object[])undo[i][1]);
            }
        }
    }
}
