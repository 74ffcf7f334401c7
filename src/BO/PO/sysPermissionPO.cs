/*
 * Maintains sysPermission rows, which grant a menu Function_ID to a Control_ID of type R (role), G
 * (department) or U (person) with New, Delete, Modify and Export flags. It also builds the
 * Text/Value tables used for pick lists. Batch inserts, updates and deletes loop over a DataTable
 * of Function_IDs between one BeginTransaction and Commit, clearing parameters before each row.
 * Permission lookups expand a group or role into itself plus its descendants through recursive
 * CTEs into #sysGroup or #sysRole. For a user, they also include rows granted directly to the
 * user's ID.
 */
using System;
using System.Data;
using System.Text;
using System.IO;

namespace eAIWeb.BO.PO
{
    public class sysPermissionPO
    {
        /// <summary>
        /// Deletes one permission row for each DataTable row, matched on its trimmed Function_ID
        /// and Control_ID values.
        /// </summary>
        public static void deldata(DataTable dt)
        {
            DBAccess objDB = new DBAccess();
            string strSQL = "DELETE FROM sysPermission where Function_ID = @Function_ID and Control_ID = @Control_ID";
            objDB.BeginTransaction();
            foreach(DataRow dr in dt.Rows)
            {
                objDB.ClearParameter();
                objDB.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());                
                objDB.AddParameter("@Control_ID", dr["Control_ID"].ToString().Trim());                
                objDB.ExecuteNonQuery(strSQL);
            }           
            objDB.Commit();
        }

        /// <summary>
        /// Counts grants for the function and control pair regardless of Control_Type, so a result
        /// above 0 means a row for that pair exists.
        /// </summary>
        public static int checksysPermission(string Function_ID, string Control_ID)
        {
            string strSQL = "select count(1) from sysPermission where Function_ID = @Function_ID and Control_ID = @Control_ID";
            DBAccess objDB = new DBAccess();
            objDB.AddParameter("@Function_ID", Function_ID);
            objDB.AddParameter("@Control_ID", Control_ID);
            return(int)objDB.DBExecuteScalar(strSQL);
        }


        /// <summary>
        /// Inserts one row for each Function_ID in the table, all with the same control, type,
        /// flags and creator, and returns the total inserted. For example, three rows give 3 when
        /// every insert succeeds.
        /// </summary>
        public static int ADDdata(DataTable Function_IDdt, string Control_ID, string Control_Type, bool New_Flag, bool Delete_Flag, bool Modify_Flag, bool Export_Flag, string Create_ID)
        {
            int num = 0;
            string sql = @" INSERT INTO sysPermission (Function_ID,Control_ID,Control_Type,New_Flag,Delete_Flag,Modify_Flag,Export_Flag,Create_ID)
                                VALUES (@Function_ID, @Control_ID, @Control_Type, @New_Flag, @Delete_Flag, @Modify_Flag, @Export_Flag, @Create_ID)";

            DBAccess objDB = new DBAccess();
            objDB.BeginTransaction();
            foreach (DataRow dr in Function_IDdt.Rows)
            {
                // Without the clear, this row's parameters would be added on top of the previous
                // row's parameters.
                objDB.ClearParameter();
                objDB.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());
                objDB.AddParameter("@Control_ID", Control_ID);
                objDB.AddParameter("@Control_Type", Control_Type);
                objDB.AddParameter("@New_Flag", New_Flag);
                objDB.AddParameter("@Delete_Flag", Delete_Flag);
                objDB.AddParameter("@Modify_Flag", Modify_Flag);
                objDB.AddParameter("@Export_Flag", Export_Flag);
                objDB.AddParameter("@Create_ID", Create_ID);
                num += objDB.ExecuteNonQuery(sql);
            }
            objDB.Commit();
            return num;
        }

        /// <summary>
        /// Applies the same flags and Modify_ID to the grants for each listed Function_ID under
        /// Control_ID. Control_Type is left unchanged, and the method returns the number of rows
        /// updated.
        /// </summary>
        public static int Editdata(DataTable Function_IDdt, string Control_ID, bool New_Flag, bool Delete_Flag, bool Modify_Flag, bool Export_Flag, string Modify_ID)
        {
            string sql = " UPDATE sysPermission SET New_Flag = @New_Flag , Delete_Flag = @Delete_Flag, Modify_Flag = @Modify_Flag, Export_Flag = @Export_Flag, Modify_ID = @Modify_ID WHERE Function_ID = @Function_ID AND Control_ID = @Control_ID ";
            int num = 0;
            DBAccess objDB = new DBAccess();
            objDB.BeginTransaction();
            foreach (DataRow dr in Function_IDdt.Rows)
            {
            // Rows whose trimmed Function_ID is "0" are skipped and do not add to num.
            if (dr["Function_ID"].ToString().Trim() != "0")
            {
                    objDB.ClearParameter();
                objDB.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());
                    objDB.AddParameter("@Control_ID", Control_ID);
                    objDB.AddParameter("@New_Flag", New_Flag);
                    objDB.AddParameter("@Delete_Flag", Delete_Flag);
                    objDB.AddParameter("@Modify_Flag", Modify_Flag);
                    objDB.AddParameter("@Export_Flag", Export_Flag);
                    objDB.AddParameter("@Modify_ID", Modify_ID);
                    num += objDB.ExecuteNonQuery(sql);
                }
            }
            objDB.Commit();
            return num;
        }

        /// <summary>
        /// 查詢選單下拉式清單.
        /// </summary>
        /// <returns></returns>
        public static DataTable ddlfunGroup()
        { 
        // Lists folder-like menus, those with a NULL or empty Path, in Seq order.
        string sql = " select Name as Text,Function_ID as Value from sysMenu where Path is null or Path = '' order by Seq";
        DBAccess objDB = new DBAccess();
        DataTable dt = objDB.DBExecuteDataTable(sql);
        // A blank row with a DBNull Value is appended last as the empty choice.
        DataRow dr = dt.NewRow();
        dr["Text"] = "";
        dr["Value"] = System.DBNull.Value;
        dt.Rows.Add(dr);
        return dt;
        }

        /// <summary>
        /// Lists menus for a pick list and marks entries without a Path with a leading '＊'. With an
        /// ID, the list holds only that node and its direct children.
        /// </summary>
        public static DataTable ddlFunction_ID(string ID)
        {
            DBAccess objDB = new DBAccess();
           StringBuilder  strSQL = new StringBuilder("select (case ISNULL(Path,'') when ''  then '＊'+ Name else Name end) as Text ,Function_ID as Value  from sysMenu ");
            if (!string.IsNullOrEmpty(ID))
            {
                 objDB.AddParameter("@ID", ID);
                 strSQL.Append(" where Function_ID = @ID or Parent_ID = @ID ");
            }
            // Sorting by Parent_ID first puts NULL parents, the top-level rows, ahead in SQL
            // Server's ascending order; Seq orders entries within each parent.
            strSQL.Append(" order by Parent_ID, Seq ");
           DataTable dt = objDB.DBExecuteDataTable(strSQL.ToString());
           DataRow dr = dt.NewRow();
           dr["Text"] = "";
           dr["Value"] = System.DBNull.Value;
           dt.Rows.Add(dr);
           return dt;
        }

        /// <summary>
        /// Builds the control-type choices in a fixed order: R, then G only when the license
        /// enables Group, then U, then a blank row whose Value is "".
        /// </summary>
        public static DataTable ddlControl_Type()
        {
           DataTable dt = new DataTable();
                dt.Columns.Add("Text");
                dt.Columns.Add("Value");
                DataRow dr = dt.NewRow();
                dr["Text"] = "角色";
                dr["Value"] = "R";
                dt.Rows.Add(dr);

                if (LicenseInfo.GetLicense().Group)
                {
                    dr = dt.NewRow();
                    dr["Text"] = "部門";
                    dr["Value"] = "G";
                    dt.Rows.Add(dr);
                }
                dr = dt.NewRow();
                dr["Text"] = "人員";
                dr["Value"] = "U";
                dt.Rows.Add(dr);

                dr = dt.NewRow();
                dr["Text"] = "";
                dr["Value"] = "";
                
                dt.Rows.Add(dr);
            return dt;
        
        }
        /// <summary>
        /// 根據類別查詢對應清單
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DataTable ddlControl_ID(string type)
        {
            // An empty or null type lists roles and groups together; type is then set to "" so the
            // later Trim calls have a string to work on.
            DBAccess objDB = new DBAccess();
            string sql = "";
            if (string.IsNullOrEmpty(type))
            {
                sql = @" select Role_Name as text , Role_ID as Value from sysRole  union
                         select Group_Name as Text ,Group_ID as Value from sysGroup";
                type = "";
            }
            if (type.Trim() == "R")
            {            
                // The lowercase "text" alias still matches dr["Text"] below, because DataTable
                // column lookup falls back to a case-insensitive match.
                sql = @" select Role_Name as text , Role_ID as Value from sysRole ";
            }
            if (type.Trim() == "G")
            {
                sql = @" select Group_Name as Text , Group_ID as Value from sysGroup ";
            }
            if (type.Trim() == "U")
            {            
                // Users are not listed here. This query returns no rows but still has the Text and
                // Value columns that the appended blank row needs.
                sql = @" select '' as Text,'' as Value where 1 = 0 ";
            }
            DataTable dt = objDB.DBExecuteDataTable(sql);
            DataRow dr = dt.NewRow();
            dr["Text"] = "";
            dr["Value"] = System.DBNull.Value;
            dt.Rows.Add(dr);
            return dt;        
        }


        /// <summary>
        /// 查詢父Function_Id
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string getParent_ID(string ID)
        {
            // Returns the parent's id as a trimmed string, or "" for a top-level node, whose
            // DBNull gives "" through ToString. It also returns "" when the id does not exist and
            // the scalar is null.
            string sql = " select Parent_ID from sysMenu where Function_ID = @Function_ID";
            DBAccess objDB = new DBAccess();
            objDB.AddParameter("@Function_ID", ID.Trim());
            object obj = objDB.DBExecuteScalar(sql);
            if (obj == null)
            {
                return "";
            }
            else
            { 
                return obj.ToString().Trim();
            }
        }

        /// <summary>
        /// Returns the sysPermission rows for one function granted to the control or its descendant
        /// groups or roles. For U, this covers the user's group tree, role tree and direct user
        /// grants.
        /// </summary>
        public static DataTable getFunctionData(string Function_ID, string Control_ID, string type)
        {
        DBAccess objDB = new DBAccess();
        string sql = "";
        if (type == "U")
        {
            sql = @"with tempTable (Group_ID) as (SELECT Group_ID
                        from sysGroup where Group_ID = (SELECT top 1 Group_ID from sysUser where ID = @Control_ID  ) 
                        union all 
                        SELECT a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  
                        ) select Group_ID into #sysGroup from tempTable order by Group_ID;

                        with tempTable(Role_ID) as (SELECT Role_ID
                        FROM sysRole  where Role_ID = (SELECT top 1 Role_ID  from sysUser where ID =  @Control_ID  )
                        union all 
                        SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                        )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID   

                        SELECT * from sysPermission 
                        Where Function_ID = @Function_ID
                        and ( Control_ID in (Select Group_ID from #sysGroup)
                        OR Control_ID in (select Role_ID from  #sysRole)
                        OR Control_ID = @Control_ID )";
        }
        if (type == "G")
        {
            sql = @"with tempTable (Group_ID) as (select Group_ID from sysGroup where Group_ID = @control_ID
                          union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  
                        ) select Group_ID into #sysGroup from tempTable order by Group_ID
                        
                        SELECT * FROM sysPermission where Function_ID = @Function_ID and Control_ID in (select Group_ID from #sysGroup)";
        }
        if (type == "R")
        {
            sql = @"with tempTable (Role_ID) as (SELECT Role_ID FROM sysRole  where Role_ID = @Control_ID 
                          union all SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID  
                        )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID  
                
                        SELECT * FROM sysPermission where Function_ID = @Function_ID and Control_ID in (select Role_ID from #sysRole)";
        }
        objDB.AddParameter("@Control_ID", Control_ID);
        objDB.AddParameter("@Function_ID", Function_ID);
        return objDB.DBExecuteDataTable(sql);
        }


        /// <summary>
        /// Lists users as "Name Acunt" text with ID values, ordered by Name.
        /// </summary>
        public static DataTable getUserList(string Group_ID, string name, string acunt)
        {
            DBAccess objDB = new DBAccess();
            StringBuilder sql = new StringBuilder("select Name + ' ' + Acunt as Text,ID as Value from sysUser where 1 = 1 ");
            if (!string.IsNullOrEmpty(Group_ID))
            {
                // The literal string "Null" selects users with no group; any other value must
                // match Group_ID exactly after trimming.
                if (Group_ID.Trim() == "Null")
                {
                    sql.Append(" and Group_ID is null ");
                }
                else {
                    sql.Append(" and Group_ID = @Group_ID ");
                    objDB.AddParameter("@Group_ID", Group_ID.Trim());
                }
            }
            if (!string.IsNullOrEmpty(name))
            { 
                // The value stays a parameter and the wildcards are joined in SQL, so this is a
                // contains match; "an" finds any name with "an" in it.
                sql.Append(" and Name like '%' + @Name + '%'");
                objDB.AddParameter("@Name", name);
            }
            if (!string.IsNullOrEmpty(acunt))
            {
                sql.Append(" and Acunt like '%' + @Acunt + '%' ");
                objDB.AddParameter("@Acunt", acunt);
            }
            sql.Append(" order by Name");
            return objDB.DBExecuteDataTable(sql.ToString());
        }

        /// <summary>
        /// Returns 1 when the user reaches Function_ID through their group tree, their role tree or
        /// a direct grant, and 0 otherwise. The function is fixed, so count(distinct) cannot exceed
        /// 1.
        /// </summary>
        public static int checkPrem(string User_ID, string Function_ID)
        {
            string sql = @"with tempTable (Group_ID) as (SELECT Group_ID from sysGroup where Group_ID = (SELECT top 1 Group_ID from sysUser where ID = @User_ID)
                            union all SELECT a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID
                            ) select Group_ID into #sysGroup from tempTable;
                            with tempTable (Role_ID) as (SELECT Role_ID from sysRole where Role_ID = (SELECT top 1 Role_ID from sysUser where ID = @User_ID)
                            union all SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID = b.Role_ID
                            ) select Role_ID into #sysRole from tempTable
                            select count(distinct Function_ID) as num from sysPermission where (Control_ID in (select Group_ID from #sysGroup)
                            or Control_ID in (select Role_ID from #sysRole) or Control_ID = @User_ID )
                            and Function_ID = @Function_ID";
            DBAccess objDB = new DBAccess();
            objDB.AddParameter("@Function_ID", Function_ID);
            objDB.AddParameter("@User_ID", User_ID);
            return (int)objDB.DBExecuteScalar(sql);
        }

        public static DataTable getUserData(string User_ID)
        {
            // Returns the user's group and role names, each NULL when not assigned, as one row, or
            // an empty table for an unknown User_ID.
            string sql = @"select (select sysGroup.Group_Name from sysGroup where sysGroup.Group_ID = sysUser.Group_ID) as GroupName,
                                  (select sysRole.Role_Name from sysRole where sysRole.Role_ID = sysUser.Role_ID) as roleName
                                    from sysUser where ID = @User_ID ";
            DBAccess objDB = new DBAccess();
            objDB.AddParameter("@User_ID", User_ID);
            return objDB.DBExecuteDataTable(sql);
        }
    }
}
