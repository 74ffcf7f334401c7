/*
 * Maintains the group tree in sysGroup, where each group has a Parent_Group_ID, a level Lev and a
 * sibling order Seq. Callers can check whether a group is still referenced, add and rename groups,
 * and compute the next level and sibling order. They can also swap two siblings' order, delete
 * groups by a comma-separated list, and fetch dropdown and tree data.
 */
using System;
using System.Linq;
using System.Data;

namespace eAIWeb.BO.PO
{
	public class sysGroupPO
	{
		public static int sysDelcheck(string Control_ID)
		{
			DBAccess DB = new DBAccess();
			// Sums the permissions on the ID, the users in the group and the direct child groups;
			// any nonzero result means the group is still in use.
			string sql = @"select ((SELECT COUNT(1) FROM sysPermission WHERE Control_ID = @Control_ID) +
                            (SELECT COUNT(1) FROM sysUser WHERE Group_ID = @Control_ID) +
                            (SELECT COUNT(1) FROM sysGroup where Parent_Group_ID = @Control_ID)) as num";
			DB.AddParameter("@Control_ID", Control_ID);
			return (int)DB.DBExecuteScalar(sql);
		}
		//刪除
		public static void deldata(string Control_IDs)
		{
			DBAccess DB = new DBAccess();
			string sql = @"DELETE FROM sysGroup WHERE Group_ID = @Group_ID";
			// Deletes every listed ID in one transaction and performs no reference check itself;
			// sysDelcheck does that check.
			string[] groupIds = Control_IDs.Split(',');
			DB.BeginTransaction();
			foreach (string groupId in groupIds)
			{
				DB.ClearParameter();
				DB.AddParameter("@Group_ID", groupId);
				DB.ExecuteNonQuery(sql);
			}
			DB.Commit();
		}

		public static int checkName(string Group_Name)
		{
			string sql = @"SELECT COUNT(1) FROM sysGroup WHERE Group_Name = @Group_Name";
			DBAccess DB = new DBAccess();
			DB.AddParameter("@Group_Name", Group_Name);
			return (int)DB.DBExecuteScalar(sql);
		}

		public static int ADDdata(string Group_Name, string Parent_Group_ID, string Lev, string Seq)
		{
			// Group_ID is generated by NEWID on insert.
			string sql = @" INSERT INTO sysGroup (Group_ID,Group_Name,Parent_Group_ID,Lev,Seq) 
                                VALUES ( NEWID(), @Group_Name , @Parent_Group_ID, @Lev , @Seq)";
			DBAccess DB = new DBAccess();
			DB.AddParameter("@Group_Name", Group_Name);
			// An empty parent means a root group: the column is left out of the insert, and
			// countseq finds root groups by Parent_Group_ID IS NULL.
			if (Parent_Group_ID == "")
			{
				sql = @" INSERT INTO sysGroup (Group_ID,Group_Name,Lev,Seq) 
                                VALUES ( NEWID(), @Group_Name , @Lev , @Seq)";
			}
			else
			{
				DB.AddParameter("@Parent_Group_ID", Parent_Group_ID);
			}
			DB.AddParameter("@Lev", Lev);
			DB.AddParameter("@Seq", Seq);
			return DB.ExecuteNonQuery(sql);
		}

		public static int Editdata(string Group_ID, string Group_Name, string Seq)
		{
			// Only the name and order change; the parent and Lev stay as they are.
			string sql = @" UPDATE sysGroup SET Group_Name = @Group_Name, Seq = @Seq WHERE Group_ID = @Group_ID ";
			DBAccess DB = new DBAccess();
			DB.AddParameter("@Group_ID", Group_ID);
			DB.AddParameter("@Group_Name", Group_Name);
			DB.AddParameter("@Seq", Seq);
			return DB.ExecuteNonQuery(sql);
		}

		public static DataTable ddlParent_Group()
		{
			string sql = @"select Group_Name as Text,Group_ID as Value from sysGroup";
			DBAccess DB = new DBAccess();
			DataTable table = DB.DBExecuteDataTable(sql);
			// Appends a blank entry with a DBNull value as the last row, giving dropdowns an empty
			// choice.
			DataRow row = table.NewRow();
			row["Text"] = "";
			row["Value"] = DBNull.Value;
			table.Rows.Add(row);
			return table;
		}

		public static DataTable ddlRole()
		{
			string sql = @"select Role_Name as Text,Role_ID as Value from sysRole";
			DBAccess DB = new DBAccess();
			DataTable table = DB.DBExecuteDataTable(sql);
			DataRow row = table.NewRow();
			row["Text"] = "";
			row["Value"] = DBNull.Value;
			table.Rows.Add(row);
			return table;
		}

		public static int lev(string Group_ID)
		{
			string sql = @"select lev from sysGroup where Group_ID = @Group_ID";
			DBAccess DB = new DBAccess();
			DB.AddParameter("@Group_ID", Group_ID);
			// Returns the level a child of this group gets; for example, Lev 2 gives 3.
			return ((int)DB.DBExecuteScalar(sql)) + 1;
		}

		public static DataTable GetMenu()
		{
			DBAccess DB = new DBAccess();
			string sql = @"SELECT * FROM sysGroup";
			return DB.DBExecuteDataTable(sql);
		}

		public static DataTable GetNodeData(string Group_ID)
		{
			DBAccess DB = new DBAccess();
			string sql = @"SELECT * FROM sysGroup where Group_ID = @Group_ID";
			DB.AddParameter("@Group_ID", Group_ID);
			return DB.DBExecuteDataTable(sql);
		}

		public static int countseq(string Group_ID)
		{
			string sql;
			DBAccess DB = new DBAccess();
			if (string.IsNullOrEmpty(Group_ID))
			{
				// Gives the next Seq among siblings: the maximum plus one, or 0 when there are
				// none; for example, siblings with Seq 0, 1 and 2 give 3.
				sql = @"select ISNULL(max(Seq)+1,0)  as num from sysGroup where Parent_Group_ID is null";
			}
			else
			{
				sql = @"select ISNULL(max(Seq)+1,0) as num from sysGroup where Parent_Group_ID = @Group_ID";
				DB.AddParameter("@Group_ID", Group_ID);
			}
			return (int)DB.DBExecuteScalar(sql);
		}

		/// <summary>
		/// Writes both Seq values in one transaction; to swap A (Seq 1) and B (Seq 2), pass A with
		/// 2 and B with 1.
		/// </summary>
		public static void changnodeseq(string Group_ID1, int Seq1, string Group_ID2, int Seq2)
		{
			string sql = @"UPDATE sysGroup SET Seq = @Seq WHERE  Group_ID = @Group_ID";
			DBAccess DB = new DBAccess();
			DB.BeginTransaction();
			DB.ClearParameter();
			DB.AddParameter("@Seq", Seq1);
			DB.AddParameter("@Group_ID", Group_ID1);
			DB.ExecuteNonQuery(sql);
			DB.ClearParameter();
			DB.AddParameter("@Seq", Seq2);
			DB.AddParameter("@Group_ID", Group_ID2);
			DB.ExecuteNonQuery(sql);
			DB.Commit();
		}
	}
}
