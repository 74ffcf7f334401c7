/*
 * Loads menu items from sysMenu with names translated through sysLanguageMenu, falling back to the
 * item's own Name when no text exists for the requested culture. GetMenu limits the result to
 * items the user may open. The two lookups fetch a single item by path or by Function_ID with the
 * same column set.
 */
using System.Data;
using System.Linq;

namespace eAIWeb.BO.PO
{
	public class MenuPO
	{
		public DataTable GetMenu(string userID, string CultureValue)
		{
			DBAccess DB = new DBAccess();

			// The first batch collects the user's group and every descendant group into #sysGroup,
			// and the second collects the user's role and every descendant role into #sysRole. An
			// item is returned when any permission for those, or for the user ID itself, names its
			// Function_ID.
			string sql = @"with tempTable (Group_ID) as (select Group_ID
                              from sysGroup where Group_ID= (select top 1 Group_ID from sysUser where ID =  @ID )
                              union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                              ) select Group_ID into #sysGroup from tempTable order by Group_ID;

                              with tempTable(Role_ID) as (
                              SELECT Role_ID FROM sysRole where Role_ID = (select top 1 Role_ID from sysUser where ID =  @ID )
                              union all 
                              SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                              )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID                           

                              SELECT Function_ID,Parent_ID,Path,
                                     ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = M.Name AND L.CultureValue = @CultureValue),Name) as Name,
                                     Seq,Create_Time,Data_Perm
                                FROM sysMenu M WHERE M.Function_ID IN(
                              SELECT DISTINCT P.Function_ID  FROM sysUser U
                               INNER JOIN sysPermission P
                                  ON P.Control_ID in (SELECT Group_ID FROM #sysGroup) 
                                  OR P.Control_ID in (SELECT Role_ID  FROM #sysRole)
                                  OR P.Control_ID = U.ID  WHERE ID = @ID )";

			DB.ClearParameter();
			DB.AddParameter("@ID", userID);
			DB.AddParameter("@CultureValue", CultureValue);

			// DISTINCT in the inner select together with IN keeps each menu item once, even when
			// several permissions grant it.
			return DB.DBExecuteDataTable(sql);
		}

		public DataTable GetMenuItemByPath(string path, string Language)
		{
			DBAccess DB = new DBAccess();

			string sql = @"SELECT Function_ID,Parent_ID,Path,ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = M.Name AND L.CultureValue = @Language),Name) as Name
                              ,Seq,Create_Time,Data_Perm FROM sysMenu M
                          WHERE Path = @Path";

			DB.ClearParameter();
			DB.AddParameter("@Path", path);
			DB.AddParameter("@Language", Language);

			return DB.DBExecuteDataTable(sql);
		}

		public DataTable GetMenuItemByID(string ParentID, string Language)
		{
			DBAccess DB = new DBAccess();

			// Matches on Function_ID, so the value passed as ParentID is the ID of the item to
			// load, for example the parent of another item.
			string sql = @"SELECT Function_ID,Parent_ID,Path,ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = M.Name AND L.CultureValue = @Language),Name) as Name
                            ,Seq,Create_Time,Data_Perm FROM sysMenu M
                          WHERE Function_ID = @ParentID";

			DB.AddParameter("@ParentID", ParentID);
			DB.AddParameter("@Language", Language);

			return DB.DBExecuteDataTable(sql);
		}
	}
}
