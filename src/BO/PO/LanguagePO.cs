/*
 * Maintains the language list and the per-language menu text in the database through static
 * methods that each open their own DBAccess. Menu text rows are keyed by KeyValue plus
 * CultureValue; GetMenuData reads them, and so do the menu queries in MenuPO, which fall back to
 * the default name. Deletes accept comma-separated values and run each batch in one transaction.
 * DeleteData first skips any language still referenced and reports the ones it skipped.
 */
using System.Data;
using System.Text;

namespace eAIWeb.BO.PO
{

	public class LanguagePO
	{
		//目錄:一定是從資料庫來的
		public static System.Data.DataTable GetMenuData(string KeyValue)
		{
			// Returns one row per culture that has a text for this key.
			string sql = @"SELECT CultureValue,text FROM sysLanguageMenu where KeyValue = @KeyValue";
			DBAccess DB = new DBAccess();
			DB.ClearParameter();
			DB.AddParameter("@KeyValue", KeyValue);
			return DB.DBExecuteDataTable(sql);
		}

		public static System.Data.DataTable GetData()
		{
			string sql = @"SELECT * FROM sysLanguageList";
			DBAccess DB = new DBAccess();

			return DB.DBExecuteDataTable(sql);
		}

		public static System.Data.DataTable GetData(string CultureValue)
		{
			string sql = @"SELECT *
                            FROM sysLanguageList
                            WHERE CultureValue = @CultureValue";
			DBAccess DB = new DBAccess();

			DB.AddParameter("@CultureValue", CultureValue);

			return DB.DBExecuteDataTable(sql);
		}

		public static void InsertData(string CultureValue, string CultureText)
		{
			string sql = @"INSERT INTO sysLanguageList
                           (
                               [CultureValue]
                              ,[CultureText]
                           )
                           VALUES
                           (
                               @CultureValue
                              ,@CultureText
                           )";

			DBAccess DB = new DBAccess();

			DB.AddParameter("@CultureValue", CultureValue);
			DB.AddParameter("@CultureText", CultureText);

			DB.ExecuteNonQuery(sql);
		}

		public static int InsertMeanData(string KeyValue, string CultureValue, string Text)
		{
			string sql = @"INSERT INTO sysLanguageMenu ([KeyValue],[CultureValue],[Text])
                           VALUES ( @KeyValue,@CultureValue,@Text)";

			DBAccess DB = new DBAccess();
			DB.AddParameter("@KeyValue", KeyValue);
			DB.AddParameter("@CultureValue", CultureValue);
			DB.AddParameter("@Text", Text);

			return DB.ExecuteNonQuery(sql);
		}

		public static void UpdateData(string CultureValue, string CultureText)
		{
			string sql = @"UPDATE sysLanguageList SET CultureText = @CultureText 
                            WHERE CultureValue = @CultureValue";

			DBAccess DB = new DBAccess();
			DB.AddParameter("@CultureValue", CultureValue);
			DB.AddParameter("@CultureText", CultureText);

			DB.ExecuteNonQuery(sql);
		}
		/// <summary>
		/// Returns the number of rows updated, so 0 means no text existed yet for this key and
		/// culture.
		/// </summary>
		public static int UpdateMenuData(string KeyValue, string CultureValue, string Text)
		{
			string sql = @"UPDATE sysLanguageMenu SET Text = @Text 
                            WHERE KeyValue = @KeyValue
                             and CultureValue = @CultureValue";

			DBAccess DB = new DBAccess();

			DB.AddParameter("@KeyValue", KeyValue);
			DB.AddParameter("@CultureValue", CultureValue);
			DB.AddParameter("@Text", Text);
			return DB.ExecuteNonQuery(sql);

		}

		public static string DeleteData(string CultureValue)
		{
			DBAccess DB = new DBAccess();

			StringBuilder buildRecord = new StringBuilder();

			// Empty entries from a trailing or doubled comma are kept here and skipped by the
			// delete loop below.
			string[] cutData = CultureValue.Split(',');

			string sql = "select (select COUNT(*) from sysLanguageCulture\r\n                                 where CultureValue = @check) + (select COUNT(*) from sysLanguageMenu\r\n                                 where CultureValue = @check)";
			for (int i = 0; i < cutData.Length; i++)
			{
				// Parameters are cleared on each pass because the same DBAccess is reused for
				// every culture.
				DB.ClearParameter();
				DB.AddParameter("@check", cutData[i]);
				// A culture used in sysLanguageCulture or sysLanguageMenu is recorded and blanked
				// so the delete loop passes it by; these checks run before the transaction starts.
				if (System.Convert.ToInt32(DB.DBExecuteScalar(sql)) > 0)
				{
					buildRecord.AppendFormat("{0},", cutData[i]);
					cutData[i] = string.Empty;
				}
			}

			sql = @"DELETE FROM sysLanguageList WHERE CultureValue = @CultureValue";

			// All deletes run in one transaction, committed once after the loop.
			DB.BeginTransaction();

			foreach (string culture in cutData)
			{
				if (!string.IsNullOrEmpty(culture))
				{
					DB.ClearParameter();
					DB.AddParameter("@CultureValue", culture);
					DB.ExecuteNonQuery(sql);
				}
			}

			DB.Commit();
			if (buildRecord.Length == 0)
				return string.Empty;
			// Drops the trailing comma; for example, input "en,zh,fr" with only zh referenced
			// deletes en and fr and returns "zh".
			return buildRecord.ToString().Remove(buildRecord.Length - 1, 1);// 最終回傳給哪些交易失敗
		}

		public static void DeleteMENUData(string KeyValue, string CultureValue)
		{
			DBAccess DB = new DBAccess();

			// Each culture in the list is removed for this one KeyValue inside one transaction,
			// and blank entries are skipped.
			string[] cutData = CultureValue.Split(',');

			string sql = @"DELETE FROM sysLanguageMenu WHERE KeyValue = @KeyValue and CultureValue = @CultureValue";

			DB.BeginTransaction();

			foreach (string culture in cutData)
			{
				if (!string.IsNullOrEmpty(culture))
				{
					DB.ClearParameter();
					DB.AddParameter("@KeyValue", KeyValue);
					DB.AddParameter("@CultureValue", culture);
					DB.ExecuteNonQuery(sql);
				}
			}

			DB.Commit();

		}

		public static bool IsRepeat(string CultureValue)
		{
			string sql = @"SELECT count(*) FROM sysLanguageList WHERE CultureValue = @CultureValue";
			DBAccess DB = new DBAccess();
			DB.AddParameter("@CultureValue", CultureValue);
			// COUNT(*) always yields one row, so Rows[0] exists; true means the culture is already
			// listed.
			DataRow row = DB.DBExecuteDataTable(sql).Rows[0];
			if (System.Convert.ToInt32(row[0].ToString()) > 0)
				return true;
			else
				return false;
		}

		public static bool CheckMenuData(string KeyValue, string CultureValue)
		{
			string sql = @"SELECT COUNT(1) FROM sysLanguageMenu
                            WHERE  KeyValue = @KeyValue
                            and   CultureValue = @CultureValue";

			DBAccess DB = new DBAccess();

			DB.ClearParameter();
			DB.AddParameter("@KeyValue", KeyValue);
			DB.AddParameter("@CultureValue", CultureValue);

			// The sense is inverted: true means no text exists yet for this key and culture, so it
			// may be inserted, and false means it is already there.
			if (System.Convert.ToInt32(DB.DBExecuteScalar(sql)) > 0)
			{//有出現
				return false;
			}
			else
			{//沒出現就add
				return true;
			}
		}
	}
}
