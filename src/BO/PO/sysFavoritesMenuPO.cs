/*
 * Stores each user's favorite menu items with their display order (Seq) and reads them back joined
 * to sysMenu with translated names. Reads come in two forms: GetTree returns every favorite, while
 * GetMenu keeps only the favorites the user still has permission for. The write methods take a
 * DataTable whose rows carry Function_ID and, where needed, Seq, and apply one statement per row
 * inside a single transaction. GetSeq returns -1 when the item is not a favorite.
 */
using System;
using System.Data;

namespace eAIWeb.BO.PO
{
	public class sysFavoritesMenuPO
	{
		/// <summary>
		/// 可帶入語系的功能名稱
		/// 使用节点树结构，将User_ID物件放入菜单
		/// </summary>
		/// <param name="userID">User_ID</param>
		/// <returns>DataTable</returns>
		public static DataTable GetTree(string userID, string CultureValue)
		{
			DBAccess DB = new DBAccess();
			// There is no permission check here, so a favorite stays listed even if access to its
			// menu item was withdrawn.
			string sql = @" select f.*,m.Parent_ID, m.Path, 
                               ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = m.Name AND L.CultureValue = @CultureValue),Name) as Name
                              from sysFavoritesMenu f, sysMenu m
                               where f.Function_ID = m.Function_ID
                                 and User_ID = @User_ID";

			DB.ClearParameter();
			DB.AddParameter("@User_ID", userID);
			DB.AddParameter("@CultureValue", CultureValue);

			return DB.DBExecuteDataTable(sql);
		}

		/// <summary>
		/// 可帶入語系的功能名稱
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public static DataTable GetMenu(string userID, string language)
		{
			DBAccess DB = new DBAccess();
			// Expands the user's group to all descendant groups as MenuPO.GetMenu does, but
			// matches the role only exactly through U.Role_ID, without descendant roles, so it can
			// return fewer items than MenuPO.GetMenu.
			string sql = @" with tempTable (Group_ID) as (select Group_ID
                               from sysGroup where Group_ID= (select top 1 Group_ID from sysUser where ID = @User_ID ) 
                               union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                               ) select Group_ID into #sysGroup from tempTable order by Group_ID

                               SELECT F.*,m.Parent_ID, m.Path,ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = M.Name AND L.CultureValue = @language),Name) as Name
                               FROM sysFavoritesMenu F
                               INNER JOIN sysMenu M
                                ON F.Function_ID = M.Function_ID
                               AND F.User_ID = @User_ID
                               AND F.Function_ID IN(
                                SELECT DISTINCT P.Function_ID  FROM sysUser U
                                INNER JOIN sysPermission P
                                ON P.Control_ID in (SELECT Group_ID FROM #sysGroup) 
                                OR P.Control_ID = U.Role_ID 
                                OR P.Control_ID = U.ID  WHERE ID = @User_ID )";

			DB.AddParameter("@User_ID", userID);
			DB.AddParameter("@language", language);

			return DB.DBExecuteDataTable(sql);
		}

		/// <summary>
		/// 新增
		/// </summary>
		/// <param name="userID">User_ID</param>
		/// <param name="table">新增資料</param>
		/// <returns>int</returns>
		public static int AddData(string userID, DataTable table)
		{
			int count = 0;
			DBAccess DB = new DBAccess();

			string sql = @" INSERT INTO sysFavoritesMenu (User_ID, Function_ID, Seq)
                                VALUES (@User_ID, @Function_ID, @Seq)";

			DB.BeginTransaction();

			// Every row must have Function_ID and Seq columns; the return value sums the affected
			// rows, so it equals the number of rows inserted when all succeed.
			foreach (DataRow row in table.Rows)
			{
				// Parameters are cleared for each row because one DBAccess serves the whole batch.
				DB.ClearParameter();
				DB.AddParameter("@User_ID", userID);
				DB.AddParameter("@Function_ID", row["Function_ID"]);
				DB.AddParameter("@Seq", row["Seq"]);

				count += DB.ExecuteNonQuery(sql);
			}

			DB.Commit();

			return count;
		}

		/// <summary>
		/// 刪除
		/// </summary>
		/// <param name="userID">User_ID</param>
		/// <param name="table">刪除資料</param>
		/// <returns>int</returns>
		public static int DelData(string userID, DataTable table)
		{
			int count = 0;
			DBAccess DB = new DBAccess();

			string sql = @"DELETE FROM sysFavoritesMenu 
                           where User_ID = @User_ID 
                             and Function_ID = @Function_ID";

			DB.BeginTransaction();

			// Rows that match no favorite add 0, so the count can be lower than table.Rows.Count.
			foreach (DataRow row in table.Rows)
			{
				DB.ClearParameter();
				DB.AddParameter("@User_ID", userID);
				DB.AddParameter("@Function_ID", row["Function_ID"]);

				count += DB.ExecuteNonQuery(sql);
			}

			DB.Commit();

			return count;
		}

		/// <summary>
		/// 大拇指功能
		/// </summary>
		/// <param name="userID">User_ID</param>
		/// <param name="table">修改資料</param>
		public static void MoveData(string userID, DataTable table)
		{
			DBAccess DB = new DBAccess();

			// Only Seq changes, and rows whose Function_ID is not a favorite of this user update
			// nothing.
			string sql = @"UPDATE sysFavoritesMenu 
                           SET Seq = @Seq
                           WHERE User_ID = @User_ID 
                             AND Function_ID = @Function_ID";

			DB.BeginTransaction();

			// Each row carries its new Seq; for example, moving item B above A means passing A
			// with B's old Seq and B with A's.
			foreach (DataRow row in table.Rows)
			{
				DB.ClearParameter();
				DB.AddParameter("@User_ID", userID);
				DB.AddParameter("@Function_ID", row["Function_ID"]);
				DB.AddParameter("@Seq", row["Seq"]);

				DB.ExecuteNonQuery(sql);
			}

			DB.Commit();
		}

		/// <summary>
		/// 取得 Seq
		/// </summary>
		/// <param name="userID">User_ID</param>
		/// <param name="menuID">Function_ID</param>
		/// <returns>int</returns>
		public static int GetSeq(string userID, string menuID)
		{
			DBAccess DB = new DBAccess();

			string sql = @" select Seq
                               from sysFavoritesMenu
                               where Function_ID = @Function_ID
                                 and User_ID = @User_ID";

			DB.AddParameter("@User_ID", userID);
			DB.AddParameter("@Function_ID", menuID);

			DataTable dt = DB.DBExecuteDataTable(sql);

			if (dt != null && dt.Rows.Count > 0)
				return Convert.ToInt32(dt.Rows[0]["Seq"]);

			// -1 signals that the user has no favorite with this Function_ID.
			return -1;
		}
	}
}
