/*
 * Reads and maintains the sysMenu table, a tree of menu entries linked through Parent_ID, along
 * with the sysLanguageMenu translations, which are keyed by a menu's Name. Each method creates its
 * own DBAccess, adds named parameters and runs one statement or a short batch. Multi-statement
 * edits run between BeginTransaction and Commit on that single instance. Menu reads for a user,
 * role or group first fill temporary #sysGroup and #sysRole tables from recursive CTEs. They then
 * select the menus granted through sysPermission and use the translated name for the requested
 * culture when one exists.
 */
using System;
using System.Data;
using System.Text;
using System.IO;

namespace eAIWeb.BO.PO
{
    /// <summary>
    /// 遞迴菜單處理部分.
    /// 目前兩級.
    /// </summary>
    public class sysMenuPO
    {
        /// <summary>
        /// Returns one page of menu rows with the parent's name joined in, optionally limited to
        /// the direct children of Parent_ID.
        /// </summary>
        public static DataTable GetData(int StartIndex, int EndIndex, string key, string sort,string Parent_ID)
            {
            DBAccess objDB = new DBAccess();
           
            // Parent_Name comes from a correlated subquery on the same table, so it is NULL for
            // top-level rows whose Parent_ID is NULL.
            StringBuilder strSQL = new StringBuilder("SELECT * FROM (SELECT Function_ID,Name,Parent_ID")
            .Append(" ,(select Name from sysMenu b where b.Function_ID = a.Parent_ID) as Parent_Name ")
            .Append(" ,Path,Seq,Create_Time from dbo.sysMenu a WHERE 1 = 1 ");
            
            // Both null and "" mean no filter, so every menu row is listed.
            if (Parent_ID != "" && Parent_ID != null)
            {
                objDB.AddParameter("@Parent_ID", Parent_ID);
                strSQL.Append(" and Parent_ID = @Parent_ID ");
            }
            // Closing the derived table as c gives GridViewPaging a single inner query, to which
            // it applies key and sort.
            strSQL.Append(" ) c ");
            // The inner query does not use these bounds; they are added only for the statement
            // that GridViewPaging builds.
            objDB.AddParameter("@StartIndex", StartIndex);
            objDB.AddParameter("@EndIndex", EndIndex);
            return objDB.DBExecuteDataTable(objDB.GridViewPaging(strSQL.ToString(), key, sort));
        }


        /// <summary>
        /// Counts rows with the same Parent_ID filter as GetData, so a page total matches the rows
        /// it pages through.
        /// </summary>
        public static int GetDataCount(string Parent_ID)
        {
            DBAccess objDB = new DBAccess();
            StringBuilder strSQL = new StringBuilder("SELECT count(1) FROM sysMenu where 1 = 1 ");
            if (Parent_ID != "" && Parent_ID != null)
            {
                objDB.AddParameter("@Parent_ID", Parent_ID);
                strSQL.Append(" and Parent_ID = @Parent_ID ");                
            }
            // A null scalar is mapped to 0; otherwise count(1) yields an int, so the cast holds.
            object obj = objDB.DBExecuteScalar(strSQL.ToString());
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return (int)obj;
            }
        }


        /// <summary>
        /// datas is a comma-separated list of Function_IDs, each deleted by its own statement;
        /// "a,b" gives two deletes. An empty string still yields one element and one delete.
        /// </summary>
        public static void deldata(string datas,string KeyValue)
        {
            DBAccess objDB = new DBAccess();
            string strSQL = "DELETE FROM sysMenu where Function_ID = @Function_ID";
            // Translations are matched on KeyValue, which GetMenu compares with the menu's Name,
            // so the caller passes the name whose translations should go.
            string delLanguage = "DELETE FROM sysLanguageMenu where KeyValue = @KeyValue";
            objDB.BeginTransaction();
            string[] str = datas.Split(',');
            foreach(string s in str)
            {
                // Clearing before each id leaves only that id's @Function_ID in the parameter
                // list.
                objDB.ClearParameter();
                objDB.AddParameter("@Function_ID", s);
                objDB.ExecuteNonQuery(strSQL);
            }
            objDB.ClearParameter();
            objDB.AddParameter("@KeyValue", KeyValue);
            objDB.ExecuteNonQuery(delLanguage);
            objDB.Commit();
        }

        /// <summary>
        /// Sums the permission rows that grant this function and the menus that name it as parent.
        /// For example, 2 grants and 1 child give 3, and anything above 0 means the node is still
        /// referenced.
        /// </summary>
        public static int checkdeldata(string Function_ID)
        {
            DBAccess objDB = new DBAccess();
            StringBuilder strSQL = new StringBuilder(" select (SELECT count(1) FROM sysPermission where Function_ID = @Function_ID )")
                .Append(" + (select COUNT(1) from sysMenu where Parent_ID = @Function_ID) as num ");
            objDB.AddParameter("@Function_ID", Function_ID);
            object obj = objDB.DBExecuteScalar(strSQL.ToString());
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return (int)obj;
            }
        }

        /// <summary>
        /// Returns the number of direct children of Parent_ID.
        /// </summary>
        public static int checknodechange(string Parent_ID)
        {
            DBAccess objDB = new DBAccess();
            StringBuilder strSQL = new StringBuilder("SELECT count(1) FROM sysMenu where Parent_ID = @Parent_ID ");            
                objDB.AddParameter("@Parent_ID", Parent_ID);            
            object obj = objDB.DBExecuteScalar(strSQL.ToString());
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return (int)obj;
            }        
        }

        /// <summary>
        /// Counts siblings that already use Name under the same parent, so a result above 0 marks a
        /// duplicate name at that level.
        /// </summary>
        public static int checkFunction_Name(string Name,string Parent_ID)
        {
            DBAccess objDB = new DBAccess();
            StringBuilder strSQL = new StringBuilder(@"SELECT count(1) FROM sysMenu where Name = @Name ");
            objDB.AddParameter("@Name", Name);
            // For a top-level entry the test must be IS NULL, because "= NULL" matches no row.
            if (string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" and Parent_ID is null ");
            }
            else {
                strSQL.Append(" and Parent_ID = @Parent_ID ");
                objDB.AddParameter("@Parent_ID", Parent_ID);            
            }
            return (int)objDB.DBExecuteScalar(strSQL.ToString());
        }

        /// <summary>
        /// Inserts a menu row with a new GUID key from NEWID() and returns the affected-row count.
        /// </summary>
        public static int ADDdata(string Parent_ID, string Path, string Name, string Seq,string DataPerm)
        {
            StringBuilder strSQL = new StringBuilder(" INSERT INTO sysMenu (Function_ID, ");
            DBAccess objDB = new DBAccess();
            // The column list and the VALUES list are built under the same three conditions in the
            // same order, so each optional column lines up with its parameter. An empty argument
            // leaves the column out, so it takes the table's default.
            if (!string.IsNullOrEmpty(Parent_ID))
            { strSQL.Append(" Parent_ID, ");}
            if (!string.IsNullOrEmpty(Path))
            { strSQL.Append(" Path, "); }
            if (!string.IsNullOrEmpty(DataPerm))
            { strSQL.Append(" Data_Perm, "); }

            // Every optional piece ends with ", ", so Name and Seq always close both lists without
            // a trailing comma.
            strSQL.Append(" Name,Seq) ");

            strSQL.Append(" VALUES ");
            strSQL.Append(" (NEWID(), ");
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" @Parent_ID, ");
                objDB.AddParameter("@Parent_ID", Parent_ID);
            }
            if (!string.IsNullOrEmpty(Path))
            {
                strSQL.Append(" @Path, ");
                objDB.AddParameter("@Path", Path);
            }
            if (!string.IsNullOrEmpty(DataPerm))
            {
                strSQL.Append(" @Data_Perm, ");
                objDB.AddParameter("@Data_Perm", DataPerm);
            }

            strSQL.Append(" @Name,@Seq)");            
            objDB.AddParameter("@Name", Name);
            objDB.AddParameter("@Seq", Seq);
            return objDB.ExecuteNonQuery(strSQL.ToString());
        }

        /// <summary>
        /// Updates a menu row, then renames its translation keys from the old name OName to the new
        /// Name inside one transaction, and returns the sum of both row counts.
        /// </summary>
        public static int Editdata(string Function_ID, string Parent_ID, string Path, string Name, string Seq,string DataPerm,string OName)
        {
            DBAccess objDB = new DBAccess();
            objDB.BeginTransaction();
            int num = 0;
            StringBuilder strSQL = new StringBuilder(" UPDATE sysMenu SET ");
            // An empty Parent_ID stores NULL and makes the entry top-level.
            if (string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" Parent_ID = null ");            
            }
            else {
                strSQL.Append(" Parent_ID = @Parent_ID ");
                objDB.AddParameter("@Parent_ID", Parent_ID);
            }

            // An empty Path is stored as '' rather than NULL; ddlParent_ID treats both values as a
            // menu without a page.
            if (string.IsNullOrEmpty(Path))
            {
                strSQL.Append(" ,Path = '' ");
            }
            else {
                strSQL.Append(" ,Path = @Path ");
                objDB.AddParameter("@Path", Path);
            }

            if (string.IsNullOrEmpty(DataPerm))
            {
                strSQL.Append(" ,Data_Perm = null ");
            }
            else
            {
                strSQL.Append(" ,Data_Perm = @Data_Perm ");
                objDB.AddParameter("@Data_Perm", DataPerm);
            }

            strSQL.Append(", Name = @Name , Seq = @Seq WHERE Function_ID = @Function_ID ");
            
            objDB.AddParameter("@Function_ID", Function_ID);
            objDB.AddParameter("@Name", Name);
            objDB.AddParameter("@Seq", Seq);
            // num adds both updates; for example, 1 menu row plus 2 translation rows returns 3.
            num += objDB.ExecuteNonQuery(strSQL.ToString());

            // GetMenu matches translations by the menu's Name, so without this rename the
            // translations would stop applying after a name change.
            string sql = " UPDATE sysLanguageMenu SET KeyValue = @NKeyValue where KeyValue = @OKeyValue ";
            // Clearing here drops the menu parameters before the second statement supplies its own
            // pair.
            objDB.ClearParameter();
            objDB.AddParameter("@NKeyValue", Name);
            objDB.AddParameter("@OKeyValue", OName);
            num += objDB.ExecuteNonQuery(sql);
            objDB.Commit();
            return num;
        }

        /// <summary>
        /// 查詢可添加選單.
        /// </summary>
        /// <returns></returns>
        public static DataTable ddlParent_ID()
        { 
        // Only entries without a Path, the folder-like ones, are offered as parents, in Seq order.
        string sql = " select Name as Text,Function_ID as Value from sysMenu where Path is null or Path = '' order by Seq";
        DBAccess objDB = new DBAccess();
        DataTable dt = objDB.DBExecuteDataTable(sql);
        // A blank row with a DBNull Value is appended after the query rows as the "no parent"
        // choice.
        DataRow dr = dt.NewRow();
        dr["Text"] = "";
        dr["Value"] = System.DBNull.Value;
        dt.Rows.Add(dr);
        return dt;
        }

        public static DataTable GetMenu()
        {
            DBAccess objDB = new DBAccess();
            string strSql = "SELECT * FROM sysMenu";
            return objDB.DBExecuteDataTable(strSql);
        }

        /// <summary>
        /// Returns every menu row, with Name replaced by the sysLanguageMenu text for CultureValue
        /// when such a row exists and otherwise left as the stored Name.
        /// </summary>
        public static DataTable GetMenu(string CultureValue)
        {
            DBAccess objDB = new DBAccess();
            string strSql = @" SELECT Function_ID,Parent_ID,Path,
                               ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = Name AND L.CultureValue = @CultureValue),Name) as Name,
                               Seq,Create_Time,Data_Perm FROM sysMenu M ";
            objDB.ClearParameter();
            objDB.AddParameter("@CultureValue", CultureValue);

            return objDB.DBExecuteDataTable(strSql);
        }


        /// <summary>
        /// Passes an empty culture value to the three-argument overload.
        /// </summary>
        public static DataTable GetMenu(string Control_ID, string Control_Type)
        {
            return GetMenu(Control_ID, Control_Type, "");
        }
        /// <summary>
        /// 根據登錄帳號的人員,群組,角色查詢對應的選單
        /// </summary>
        /// <param name="Control_ID">群組,群組,角色</param>
        /// <param name="Control_Type">類型</param>
        /// <returns></returns>
        public static DataTable GetMenu(string Control_ID, string Control_Type ,string  CultureValue)
        {
            DBAccess objDB = new DBAccess();
            // This default selects no rows but keeps sysMenu's columns. It is returned when
            // Control_ID is empty or Control_Type is not U, R or G.
            string strSql = "  select * from sysMenu where 1 = 0";
       if (! string.IsNullOrEmpty(Control_ID))
          {
        // For a user, the start group and start role are read from the user's sysUser row. Each
        // CTE then walks downward through Parent_Group_ID or Parent_Role_ID to every descendant.
        // For example, if group B has Parent_Group_ID A and the user is in A, grants to both A and
        // B count.
        if (Control_Type.Trim() == "U") {
                // The two CTEs are separate statements, so each writes its result into a temp
                // table with SELECT INTO before the final menu query reads both.
                strSql = @"with tempTable (Group_ID) as (SELECT Group_ID
                               from sysGroup where Group_ID = (SELECT top 1 Group_ID from sysUser where ID = @Control_ID  ) 
                               union all 
                               SELECT a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  
                               ) select Group_ID into #sysGroup from tempTable order by Group_ID;

                               with tempTable(Role_ID) as (SELECT Role_ID
                               FROM sysRole  where Role_ID = (SELECT top 1 Role_ID  from sysUser where ID =  @Control_ID  )
                               union all 
                               SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                               )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID   

                               SELECT distinct Function_ID,Parent_ID,Path,
                               ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = Name AND L.CultureValue = @CultureValue),Name) as Name,
                               Seq,Create_Time,Data_Perm FROM sysMenu M WHERE M.Function_ID IN(
                                 
                               SELECT Function_ID From sysPermission 
                               Where Control_ID in (select Role_ID from #sysRole)
                               AND Control_Type = 'R'

                               union 
                               SELECT Function_ID From sysPermission 
                               Where Control_ID in (select Group_ID from #sysGroup)
                               AND Control_Type = 'G'
                               
                               union 
                               select Function_ID from sysPermission 
                               where Control_Type = 'U'
                               and Control_ID = @Control_ID
                               )";
        }
        // For a role, the menus granted to the role and to every role beneath it are selected;
        // distinct removes menus granted more than once.
        if(Control_Type.Trim()=="R"){
                strSql = @"with tempTable(Role_ID) as (SELECT Role_ID
                               FROM sysRole  where Role_ID = @Control_ID 
                               union all SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                               )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID  


                               SELECT distinct Function_ID,Parent_ID,Path,
                               ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = Name AND L.CultureValue = @CultureValue),Name) as Name,
                               Seq,Create_Time,Data_Perm FROM sysMenu M WHERE M.Function_ID IN(
                               select Function_ID from sysPermission P 
                               WHERE Control_ID in (Select Role_ID from #sysRole)
                               and Control_Type = @Control_Type )";
        
        }
        // For a group, only grants to the group and its descendant groups are selected, with no
        // role or user rows.
        if(Control_Type.Trim()=="G"){
                strSql = @"with tempTable (Group_ID) as (select Group_ID
                               from sysGroup where Group_ID = @Control_ID 
                               union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                               ) select Group_ID into #sysGroup from tempTable order by Group_ID

                               SELECT distinct Function_ID,Parent_ID,Path,
                               ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = Name AND L.CultureValue = @CultureValue),Name) as Name,
                               Seq,Create_Time,Data_Perm FROM sysMenu M WHERE M.Function_ID IN(
                               select distinct Function_ID from sysPermission P 
                               WHERE Control_ID in (select Group_ID from #sysGroup)
                               and Control_Type =  @Control_Type)";                        
        }
        objDB.ClearParameter();
        objDB.AddParameter("@Control_ID", Control_ID);
        objDB.AddParameter("@Control_Type", Control_Type);
        objDB.AddParameter("@CultureValue", CultureValue);
        }
        // The parameters are added only when Control_ID is non-empty; the default query needs
        // none.
        return objDB.DBExecuteDataTable(strSql);
        }

        /// <summary>
        /// 根據人員,群組,角色查詢個功能權限
        /// </summary>
        /// <param name="control_ID">人員,群組,角色</param>
        /// <param name="control_type">類別</param>
        /// <returns></returns>
        public static DataTable GetPremList(string control_ID, string control_type)
        {
            // The selected columns differ by type: U returns Control_Type, G adds Control_ID and
            // Group_Name, and R adds Role_Name and Seq.
            DBAccess objDB = new DBAccess();
            string sql = "";
            // The LEFT JOIN from the single sysUser row keeps one row of NULLs when no grant
            // matches, and distinct merges duplicate grants that reach the user by more than one
            // path.
            if (control_type == "U")
            {
                sql = @" with tempTable (Group_ID) as (select Group_ID
                            from sysGroup where Group_ID = (select top 1 Group_ID from sysUser where ID = @control_ID )
                            union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                            ) select Group_ID into #sysGroup from tempTable order by Group_ID;

                            with tempTable (Role_ID) as (SELECT Role_ID 
                            FROM sysRole where Role_ID = (select top 1 Role_ID from sysUser where ID = @control_ID )
                            union all SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                            )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID  
                             
                            SELECT  distinct P.Function_ID,P.Control_Type,P.New_Flag,
                            p.Delete_Flag,p.Modify_Flag,p.Export_Flag 
                            FROM sysUser U LEFT JOIN sysPermission P
                            ON P.Control_ID in (SELECT Group_ID FROM #sysGroup)
                            OR P.Control_ID in (SELECT Role_ID FROM #sysRole)
                            OR U.ID = P.Control_ID WHERE ID = @control_ID ";
            }
            if (control_type == "G")
            {
                sql = @"with tempTable (Group_ID) as (select Group_ID from sysGroup where Group_ID = @control_ID
                           union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                           ) select Group_ID into #sysGroup from tempTable order by Group_ID

                           select distinct Function_ID,Control_ID,Group_Name,New_Flag,Delete_Flag,Modify_Flag,Export_Flag 
                           from sysPermission inner join sysGroup on sysPermission.Control_ID = sysGroup.Group_ID
                           where  Control_Type = 'G' and Control_ID in (select Group_ID from #sysGroup)";
            }
            if (control_type == "R")
            {
                // Grants are ordered by the owning role's Seq.
                sql = @"with tempTable (Role_ID) as (SELECT Role_ID FROM sysRole  where Role_ID = @Control_ID 
                           union all SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                           )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID  
    
                           select distinct Function_ID,Control_ID,Role_Name,New_Flag,Delete_Flag,Modify_Flag,Export_Flag,SysRole.Seq
                           from sysPermission inner join SysRole on sysPermission.Control_ID = SysRole.Role_ID
                           where Control_Type = 'R' and Control_ID in (Select Role_ID from #sysRole) 
                           order by SysRole.Seq";
            }
            objDB.AddParameter("@control_ID", control_ID);
            return objDB.DBExecuteDataTable(sql);
        }

        /// <summary>
        /// 根據ID取得該節點訊息
        /// </summary>
        /// <param name="Function_ID"></param>
        /// <returns></returns>
        public static DataTable GetNodeData(string Function_ID)
        {
            // Returns the matching menu row, or an empty table when the id does not exist.
            DBAccess objDB = new DBAccess();
            string strSQL = "SELECT * FROM sysMenu where Function_ID = @Function_ID";            
            objDB.AddParameter("@Function_ID", Function_ID);
            return objDB.DBExecuteDataTable(strSQL);
        }

        /// <summary>
        /// Returns the next Seq among the children of Function_ID, or among top-level entries when
        /// it is empty. For example, siblings with Seq 0, 1 and 4 give 5, and no siblings give 0
        /// through ISNULL.
        /// </summary>
        public static int countseq(string Function_ID)
        {
            string strSQL;
            DBAccess objDB = new DBAccess();
            if (string.IsNullOrEmpty(Function_ID))
            {
                strSQL = "select ISNULL(max(Seq)+1,0) as num from sysMenu where Parent_ID is null";            
            }
            else
            {
                strSQL = "select ISNULL(max(Seq)+1,0) as num from sysMenu where Parent_ID = @Function_ID";
                objDB.AddParameter("@Function_ID", Function_ID);
            }
            return (int)objDB.DBExecuteScalar(strSQL);
        }

        /// <summary>
        /// Writes Seq1 to the first node and Seq2 to the second inside one transaction, so passing
        /// each node the other's current Seq swaps their order.
        /// </summary>
        public static void changnodeseq(string Function_ID1,int Seq1, string Function_ID2, int Seq2)
        {
        string strSQL = "UPDATE sysMenu SET Seq = @Seq WHERE  Function_ID = @Function_ID";
        DBAccess objDB = new DBAccess();
        objDB.BeginTransaction();
        // Each update clears the parameters first, so it binds only its own @Seq and @Function_ID
        // pair.
        objDB.ClearParameter();
        objDB.AddParameter("@Seq", Seq1);
        objDB.AddParameter("@Function_ID", Function_ID1);
        objDB.ExecuteNonQuery(strSQL);
        objDB.ClearParameter();
        objDB.AddParameter("@Seq", Seq2);
        objDB.AddParameter("@Function_ID", Function_ID2);
        objDB.ExecuteNonQuery(strSQL);
        objDB.Commit();
        }
}
}
