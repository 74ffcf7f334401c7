/*
 * Reads user rows and permissions from the database and writes activity records; each method opens
 * its own DBAccess, adds named parameters and runs one SQL batch. The two permission queries share
 * one shape. They expand the user's group and role into every descendant through recursive CTEs
 * kept in temp tables. They then join permissions for any of those, or for the user itself, to the
 * menu entry at a given path, using different permission and menu tables for the desktop and
 * mobile forms. Track writes the client IP and the session's user to the track table.
 */
using System;
using System.Data;
using System.Web;

namespace eAIWeb.BO.PO
{
	public class AuthPO
	{
		/// <summary>
		/// Returns every column of the matching sysUser rows, and the caller decides which row to
		/// use.
		/// </summary>
		public DataTable GetUserByAcunt(string acunt)
		{
			DBAccess DB = new DBAccess();

			// 取出使用者資料
			string sql = @"SELECT * 
                          FROM sysUser
                          WHERE Acunt = @Acunt";

			DB.AddParameter("@Acunt", acunt);

			return DB.DBExecuteDataTable(sql);
		}

		/// <summary>
		/// Returns rows only when some permission points at a menu item whose Path equals path; it
		/// may be granted to the user directly, to the user's group or any descendant group, or to
		/// the user's role or any descendant role. The filter on M.Path drops rows where the left
		/// joins found nothing, so an empty table means no match.
		/// </summary>
		public DataTable GetUserAuth(string userID, string path)
		{
			DBAccess DB = new DBAccess();
			// 取出使用者具有的權限
			string sql = @"  with tempTable (Group_ID) as (select Group_ID
                                from sysGroup where Group_ID= (select top 1 Group_ID from sysUser where ID =  @ID )
                                union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                                ) select Group_ID into #sysGroup from tempTable order by Group_ID;
                               
                                with tempTable(Role_ID) as (
                                SELECT Role_ID FROM sysRole where Role_ID = (select top 1 Role_ID from sysUser where ID =  @ID )
                                union all 
                                SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                                )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID 

                                SELECT distinct * FROM sysUser U LEFT JOIN sysPermission P
                                ON P.Control_ID in (SELECT Group_ID FROM #sysGroup)
                                OR P.Control_ID in (SELECT Role_ID  FROM #sysRole)
                                OR U.ID = P.Control_ID
                                LEFT JOIN sysMenu M
                                ON P.Function_ID = M.Function_ID
                                WHERE ID = @ID AND M.Path = @Path";

			DB.AddParameter("@ID", userID);
			DB.AddParameter("@Path", path);

			return DB.DBExecuteDataTable(sql);
		}

		/// <summary>
		/// 手機版的權限
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public DataTable GetMobileUserAuth(string userID, string path)
		{
			// Same group and role expansion and joins as GetUserAuth, but against PermissionM and
			// MenuM.
			DBAccess DB = new DBAccess();
			// 取出使用者具有的權限
			string sql = @"  with tempTable (Group_ID) as (select Group_ID
                                from sysGroup where Group_ID= (select top 1 Group_ID from sysUser where ID =  @ID )
                                union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                                ) select Group_ID into #sysGroup from tempTable order by Group_ID;
                               
                                with tempTable(Role_ID) as (
                                SELECT Role_ID FROM sysRole where Role_ID = (select top 1 Role_ID from sysUser where ID =  @ID )
                                union all 
                                SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                                )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID 

                                SELECT distinct * FROM sysUser U LEFT JOIN PermissionM P
                                ON P.Control_ID in (SELECT Group_ID FROM #sysGroup)
                                OR P.Control_ID in (SELECT Role_ID  FROM #sysRole)
                                OR U.ID = P.Control_ID
                                LEFT JOIN MenuM M
                                ON P.Function_ID = M.Function_ID
                                WHERE ID = @ID AND M.Path = @Path";

			DB.AddParameter("@ID", userID);
			DB.AddParameter("@Path", path);

			return DB.DBExecuteDataTable(sql);
		}

		public string GetUserName(string id)
		{
			DBAccess DB = new DBAccess();
			string sql = @"SELECT Name
                          FROM sysUser
                          WHERE ID = @ID";

			DB.AddParameter("@ID", id);

			DataTable dt = DB.DBExecuteDataTable(sql);
			if (dt != null && dt.Rows.Count > 0)
			{
				return dt.Rows[0]["Name"].ToString();
			}
			// Returns null, not an empty string, when no user has this ID.
			return null;
		}

		public bool IsTrack(string id)
		{
			DBAccess DB = new DBAccess();
			string sql = @"SELECT On_Trac_Flag
                          FROM sysUser
                          WHERE ID = @ID";

			DB.AddParameter("@ID", id);

			DataTable dt = DB.DBExecuteDataTable(sql);

			if (dt != null && dt.Rows.Count > 0)
			{
				return Convert.ToBoolean(dt.Rows[0]["On_Trac_Flag"]);
			}
			// Unknown IDs count as not tracked.
			return false;
		}

		public void Track(string msg)
		{
			// Needs a live HttpContext with a session, since it reads the request and
			// Session["User"].
			string IP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();

			// For a local request that carries both Via and X-Forwarded-For headers, the forwarded
			// address replaces the socket address.
			if (HttpContext.Current.Request.IsLocal && !String.IsNullOrEmpty(HttpContext.Current.Request.ServerVariables["HTTP_VIA"])
			  && !String.IsNullOrEmpty(HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]))
			{
				IP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
			}
			// Maps the IPv6 loopback to the IPv4 one, so both local forms are logged the same way.
			if (IP == "::1")
			{
				IP = "127.0.0.1";
			}

			DBAccess DB = new DBAccess();

			string sql = @"INSERT INTO sysUserTrack
                              (
                                 [User_ID]
                                ,[IP]
                                ,[Message_Data]
                              )
                              VALUES
                              (
                                 @User_ID
                                ,@IP
                                ,@Message_Data
                              )";

			// The user ID comes from the session, not from a parameter, so the insert records
			// whoever holds the current session.
			DB.AddParameter("@User_ID", HttpContext.Current.Session["User"]);
			DB.AddParameter("@IP", IP);
			DB.AddParameter("@Message_Data", msg);

			DB.ExecuteNonQuery(sql);
		}
	}
}
