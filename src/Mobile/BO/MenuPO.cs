/*
 * Reads and writes the menu table MenuM, the permission rows tied to menus and the menu language
 * rows, and looks up users and groups in a separate Sybase ERP database. Each query method is
 * static, creates its own DBAccess or SybaseAccess, binds parameters and runs one SQL text, or a
 * loop of statements between BeginTransaction and Commit, returning a DataTable, a scalar or an
 * affected-row count. The menu tree is stored flat: a top-level item has a null Parent_ID, and an
 * item whose Path is null or empty is listed as a directory. The user and group permission queries
 * first expand a group to all its descendant groups with a recursive CTE, then match grants
 * against that set.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Data.SqlTypes;
using eAIWeb.BO;

namespace eAIWeb.Mobile.BO
{
    public class MenuPO
    {
        #region 读取数据相关
        /// <summary>
        /// 读取数据库的数据
        /// </summary>
        public static DataTable GetData(int StartIndex, int EndIndex, string key, string sort,string Parent_ID)
        {
            DBAccess dba = new DBAccess();
            // The outer SELECT wraps the filtered query as derived table c so GridViewPaging can
            // page over it; the correlated subquery adds Parent_Name, which is NULL for top-level
            // items because no row has Function_ID equal to a null Parent_ID.
            StringBuilder strSQL = new StringBuilder("SELECT * FROM (SELECT Function_ID,Name,Parent_ID")
                .Append(" ,(select Name from MenuM b where b.Function_ID = a.Parent_ID) as Parent_Name ")
                .Append(" ,Path,Seq,Create_Time from dbo.MenuM a WHERE 1 = 1 ");
            // With an empty Parent_ID all menus are returned, which matches the filter in
            // GetDataCount so the page and the total count describe the same rows.
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                dba.AddParameter("@Parent_ID", Parent_ID);
                strSQL.Append(" and Parent_ID = @Parent_ID ");
            }

            strSQL.Append(" ) c ");
            // The inner query does not refer to @StartIndex or @EndIndex; they are bound before
            // the text goes through GridViewPaging together with key and sort.
            dba.AddParameter("@StartIndex", StartIndex);
            dba.AddParameter("@EndIndex", EndIndex);
            return dba.DBExecuteDataTable(dba.GridViewPaging(strSQL.ToString(), key, sort));
        }

        /// <summary>
        /// 获取单据总数量
        /// </summary>
        public static int GetDataCount(string Parent_ID)
        {
            DBAccess dba = new DBAccess();
            // Uses the same optional Parent_ID filter as GetData so it can supply the total row
            // count for that listing.
            StringBuilder strSQL = new StringBuilder("SELECT count(1) FROM MenuM where 1 = 1 ");
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                dba.AddParameter("@Parent_ID", Parent_ID);
                strSQL.Append(" and Parent_ID = @Parent_ID ");
            }
            object obj = dba.DBExecuteScalar(strSQL.ToString());
            // A null scalar is turned into 0; otherwise count(1) comes back as an int and is
            // unboxed directly.
            if (obj == null)
            {
                return 0;
            }
            return (int)obj;
        }
        #endregion

        #region 单据删除
        /// <summary>
        /// 删除保存
        /// </summary>
        /// <param name="datas">以逗号分隔的菜单主键</param>
        /// <param name="KeyValue">语言表键值</param>
        public static void deldata(string datas, string KeyValue)
        {
            DBAccess dba = new DBAccess();
            string strSQL = "DELETE FROM MenuM where Function_ID = @Function_ID";
            string strSQL2 = "DELETE FROM sysLanguageMenu where KeyValue = @KeyValue";
            // The menu deletes and the language-row delete run between BeginTransaction and
            // Commit, so they are committed as one unit.
            dba.BeginTransaction();
            //----删除菜单表
            string[] functionIds = datas.Split(',');
            foreach (string Function_ID in functionIds)
            {
                dba.ClearParameter();
                dba.AddParameter("@Function_ID", Function_ID);
                dba.ExecuteNonQuery(strSQL);
            }

            //----删除语言表
            dba.ClearParameter();
            // KeyValue is matched against sysLanguageMenu.KeyValue, the same column that
            // GetMenu(CultureValue) compares with a menu's Name when it looks up a translation.
            dba.AddParameter("@KeyValue", KeyValue);
            dba.ExecuteNonQuery(strSQL2);
            dba.Commit();
        }

        /// <summary>
        /// 筛选删除单据
        /// </summary>
        public static int checkdeldata(string Function_ID)
        {
            DBAccess dba = new DBAccess();
            // Adds the PermissionM rows that grant this function to the number of menus whose
            // parent it is; for example 2 grants and 1 child give 3, and any nonzero result means
            // the item is still referenced.
            StringBuilder strSQL = new StringBuilder(" select (SELECT count(1) FROM PermissionM where Function_ID = @Function_ID )")
                .Append(" + (select COUNT(1) from MenuM where Parent_ID = @Function_ID) as num ");
            dba.AddParameter("@Function_ID", Function_ID);
            object obj = dba.DBExecuteScalar(strSQL.ToString());
            if (obj == null)
            {
                return 0;
            }
            return (int)obj;
        }

        /// <summary>
        /// 统计目录修改下面的子菜单数
        /// </summary>
        public static int checknodechange(string Parent_ID)
        {
            DBAccess dba = new DBAccess();
            // Counts the direct children of the given item, one level only; grandchildren are not
            // included.
            StringBuilder strSQL = new StringBuilder("SELECT count(1) FROM MenuM where Parent_ID = @Parent_ID ");
            dba.AddParameter("@Parent_ID", Parent_ID);
            object obj = dba.DBExecuteScalar(strSQL.ToString());
            if (obj == null)
            {
                return 0;
            }
            return (int)obj;
        }

        /// <summary>
        /// 统计同一目录下同名菜单数
        /// </summary>
        public static int checkFunction_Name(string Name, string Parent_ID)
        {
            DBAccess dba = new DBAccess();
            StringBuilder strSQL = new StringBuilder("SELECT count(1) FROM MenuM where Name = @Name ");
            dba.AddParameter("@Name", Name);
            // An empty Parent_ID means top level, and top-level rows store NULL, which needs "is
            // null" because "= @Parent_ID" never matches NULL.
            if (string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" and Parent_ID is null ");
            }
            else
            {
                strSQL.Append(" and Parent_ID = @Parent_ID ");
                dba.AddParameter("@Parent_ID", Parent_ID);
            }
            // The count is unboxed directly, with no null check like the other count methods.
            return (int)dba.DBExecuteScalar(strSQL.ToString());
        }

        /// <summary>
        /// 增加菜单
        /// </summary>
        /// <param name="Parent_ID">父目录</param>
        /// <param name="Path">路径</param>
        /// <param name="PicPath">图片路径</param>
        /// <param name="Name">名称</param>
        /// <param name="Seq">序号</param>
        public static int ADDdata(string Parent_ID, string Path, string PicPath, string Name, string Seq)
        {
            StringBuilder strSQL = new StringBuilder(" INSERT INTO MenuM (Function_ID, ");
            DBAccess dba = new DBAccess();
            // Columns whose value is empty are left out of the insert so the database supplies
            // their value; every optional column added here gets a matching placeholder in the
            // same order below.
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" Parent_ID, ");
            }
            if (!string.IsNullOrEmpty(Path))
            {
                strSQL.Append(" Path, ");
            }
            if (!string.IsNullOrEmpty(PicPath))
            {
                strSQL.Append(" Pic_Path, ");
            }
            // Each optional part ends in ", ", so Name and Seq close both lists; for example
            // Parent_ID and PicPath set and Path empty give "(Function_ID, Parent_ID, Pic_Path,
            // Name,Seq) VALUES (NEWID(), @Parent_ID, @Pic_Path, @Name,@Seq)".
            strSQL.Append(" Name,Seq) ");
            strSQL.Append(" VALUES ");
            // The key is generated by the database with NEWID() rather than passed in, so the
            // caller does not get the new Function_ID back, only the affected-row count.
            strSQL.Append(" (NEWID(), ");
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" @Parent_ID, ");
                dba.AddParameter("@Parent_ID", Parent_ID);
            }
            if (!string.IsNullOrEmpty(Path))
            {
                strSQL.Append(" @Path, ");
                dba.AddParameter("@Path", Path);
            }
            if (!string.IsNullOrEmpty(PicPath))
            {
                strSQL.Append(" @Pic_Path, ");
                dba.AddParameter("@Pic_Path", PicPath);
            }
            strSQL.Append(" @Name,@Seq)");
            dba.AddParameter("@Name", Name);
            dba.AddParameter("@Seq", Seq);
            return dba.ExecuteNonQuery(strSQL.ToString());
        }

        /// <summary>
        /// 修改菜单
        /// </summary>
        /// <param name="Function_ID">主健</param>
        /// <param name="Parent_ID">父目录</param>
        /// <param name="Path">路径</param>
        /// <param name="PicPath">图片路径</param>
        /// <param name="Name">名称</param>
        /// <param name="Seq">序列号</param>
        public static int Editdata(string Function_ID, string Parent_ID, string Path, string PicPath, string Name, string Seq)
        {
            DBAccess dba = new DBAccess();
            StringBuilder strSQL = new StringBuilder(" UPDATE MenuM SET ");
            // An empty parent is stored as NULL, the form that checkFunction_Name and countseq
            // look for when they select top-level items.
            if (string.IsNullOrEmpty(Parent_ID))
            {
                strSQL.Append(" Parent_ID = null ");
            }
            else
            {
                strSQL.Append(" Parent_ID = @Parent_ID ");
                dba.AddParameter("@Parent_ID", Parent_ID);
            }

            // Unlike ADDdata, an empty Path is written as '' rather than skipped, so the update
            // always overwrites the old value; ddlParent_ID treats '' and NULL alike as a
            // directory.
            if (string.IsNullOrEmpty(Path))
            {
                strSQL.Append(" ,Path = '' ");
            }
            else
            {
                strSQL.Append(" ,Path = @Path ");
                dba.AddParameter("@Path", Path);
            }
            if (string.IsNullOrEmpty(PicPath))
            {
                strSQL.Append(" ,Pic_Path = '' ");
            }
            else
            {
                strSQL.Append(" ,Pic_Path = @Pic_Path ");
                dba.AddParameter("@Pic_Path", PicPath);
            }
            // Parent_ID always comes first without a comma, so each later SET item can start with
            // a comma.
            strSQL.Append(", Name = @Name , Seq = @Seq WHERE Function_ID = @Function_ID ");
            dba.AddParameter("@Function_ID", Function_ID);
            dba.AddParameter("@Name", Name);
            dba.AddParameter("@Seq", Seq);
            return dba.ExecuteNonQuery(strSQL.ToString());
        }
        #endregion
        #region 树的筛选框的值
        /// <summary>
        /// 绑定所有目录表值
        /// </summary>
        public static DataTable ddlParent_ID()
        {
            // Only items without a Path, the directories, can be chosen as parents, ordered by
            // Seq.
            string strSQL = " select Name as Text,Function_ID as Value from MenuM where Path is null or Path = '' order by Seq";
            DBAccess dba = new DBAccess();
            DataTable dt = dba.DBExecuteDataTable(strSQL);
            // A blank entry with a DBNull value is appended after the ordered rows, giving a
            // choice that means "no parent", which Editdata and ADDdata store as NULL.
            DataRow row = dt.NewRow();
            row["Text"] = "";
            row["Value"] = System.DBNull.Value;
            dt.Rows.Add(row);
            return dt;
        }
        #endregion
        #region 权限树相关
        /// <summary>
        /// 获取系统菜单
        /// </summary>
        public static DataTable GetMenu()
        {
            DBAccess dba = new DBAccess();
            string strSQL = "SELECT * FROM MenuM";
            return dba.DBExecuteDataTable(strSQL);
        }
        /// <summary>
        /// 获取系统菜单
        /// </summary>
        public static DataTable GetMenu(string CultureValue)
        {
            DBAccess dba = new DBAccess();
            // The correlated subquery looks up a translation whose KeyValue equals the menu's Name
            // for the given culture, and ISNULL falls back to the untranslated Name when no row is
            // found.
            string strSQL = " SELECT Function_ID,Parent_ID,Path,"
                          + "                ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = Name AND L.CultureValue = @CultureValue),Name) as Name,"
                          + "                Seq,Create_Time,Data_Perm FROM MenuM M ";
            dba.ClearParameter();
            dba.AddParameter("@CultureValue", CultureValue);
            return dba.DBExecuteDataTable(strSQL);
        }
        /// <summary>
        /// 获取用户菜单
        /// </summary>
        public static DataTable GetMenu(string Control_ID, string Control_Type)
        {
            DBAccess dba = new DBAccess();
            // The "1 = 0" query returns an empty table with the MenuM columns; it is kept when
            // Control_ID is empty or Control_Type is neither "U" nor "G".
            string strSQL = "  select * from MenuM where 1 = 0";
            if (!string.IsNullOrEmpty(Control_ID))
            {
                // Control_Type is trimmed here, so it must be non-null whenever Control_ID is set.
                if (Control_Type.Trim() == "U")
                {
                    // The CTE starts at the user's group from sysUser and repeatedly adds groups
                    // whose Parent_Group_ID is already in the set, so a user in group A also gets
                    // grants made to A's child B; menus granted to any of those groups ("G") or
                    // directly to the user ("U") are returned.
                    strSQL = "with tempTable (Group_ID) as (SELECT Group_ID"
                           + "                from sysGroup where Group_ID = (SELECT top 1 Group_ID from sysUser where ID = @Control_ID  ) "
                           + "                union all "
                           + "                SELECT a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  "
                           + "                ) select Group_ID into #sysGroup from tempTable order by Group_ID;"
                           + "                 "
                           + "                SELECT distinct * FROM MenuM M WHERE M.Function_ID IN(  "
                           + "                 "
                           + "                SELECT Function_ID From PermissionM "
                           + "                Where Control_ID in (select Group_ID from #sysGroup)"
                           + "                AND Control_Type = 'G'"
                           + "                 "
                           + "                union "
                           + "                select Function_ID from PermissionM "
                           + "                where Control_Type = 'U'"
                           + "                and Control_ID = @Control_ID"
                           + "                )";
                }
                if (Control_Type.Trim() == "G")
                {
                    // Collects the given group and all its descendants into #sysGroup, then
                    // returns menus granted to any of them with the bound Control_Type.
                    strSQL = "with tempTable (Group_ID) as (select Group_ID"
                           + "                from sysGroup where Group_ID = @Control_ID "
                           + "                union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  "
                           + "                ) select Group_ID into #sysGroup from tempTable order by Group_ID"
                           + "                "
                           + "                SELECT * FROM MenuM M WHERE M.Function_ID  IN( "
                           + "                select distinct Function_ID from PermissionM P "
                           + "                WHERE Control_ID in (select Group_ID from #sysGroup)"
                           + "                and Control_Type =  @Control_Type)";
                }
                dba.AddParameter("@Control_ID", Control_ID);
                dba.AddParameter("@Control_Type", Control_Type);
            }
            return dba.DBExecuteDataTable(strSQL);
        }
        /// <summary>
        /// 读取单据权限
        /// </summary>
        public static DataTable GetPremList(string control_ID, string control_type)
        {
            DBAccess dba = new DBAccess();
            string strSQL = "";
            //人员
            if (control_type == "U")
            {
                // The LEFT JOIN keeps the user's row even when no permission matches, so a user
                // with no grants yields one row with a null Function_ID; Control_Type in the
                // result tells whether a grant came from a group or directly from the user.
                strSQL = " with tempTable (Group_ID) as (select Group_ID"
                       + "                            from sysGroup where Group_ID = (select top 1 Group_ID from sysUser where ID = @control_ID )"
                       + "                            union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  "
                       + "                            ) select Group_ID into #sysGroup from tempTable order by Group_ID;"
                       + "                           "
                       + "                            SELECT  distinct P.Function_ID,P.Control_Type"
                       + "                            FROM sysUser U LEFT JOIN PermissionM P"
                       + "                            ON P.Control_ID in (SELECT Group_ID FROM #sysGroup)"
                       + "                            OR U.ID = P.Control_ID WHERE ID = @control_ID ";
            }
            //用户组
            if (control_type == "G")
            {
                // Joins sysGroup so each grant carries the name of the group, within the given
                // group's subtree, that holds it.
                strSQL = "with tempTable (Group_ID) as (select Group_ID from sysGroup where Group_ID = @control_ID"
                       + "                           union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  "
                       + "                           ) select Group_ID into #sysGroup from tempTable order by Group_ID"
                       + ""
                       + "                           select distinct Function_ID,Control_ID,Group_Name"
                       + "                           from PermissionM inner join sysGroup on PermissionM.Control_ID = sysGroup.Group_ID"
                       + "                           where  Control_Type = 'G' and Control_ID in (select Group_ID from #sysGroup)";
            }
            // @control_ID is bound for both branches; for any other control_type the SQL text
            // stays empty.
            dba.AddParameter("@control_ID", control_ID);
            return dba.DBExecuteDataTable(strSQL);
        }
        /// <summary>
        /// 获取对应节点数据
        /// </summary>
        public static DataTable GetNodeData(string Function_ID)
        {
            DBAccess dba = new DBAccess();
            string strSQL = "SELECT * FROM MenuM where Function_ID = @Function_ID";
            dba.AddParameter("@Function_ID", Function_ID);
            return dba.DBExecuteDataTable(strSQL);
        }

        /// <summary>
        /// 查询新增菜单的序号
        /// </summary>
        public static int countseq(string Function_ID)
        {
            string strSQL = "";
            DBAccess dba = new DBAccess();
            if (string.IsNullOrEmpty(Function_ID))
            {
                // The next sequence number is the highest sibling Seq plus one, or 0 when there
                // are no siblings because max() of no rows is NULL; for example siblings with Seq
                // 0, 1 and 4 give 5.
                strSQL = "select ISNULL(max(Seq)+1,0) as num from MenuM where Parent_ID is null";
            }
            else
            {
                strSQL = "select ISNULL(max(Seq)+1,0) as num from MenuM where Parent_ID = @Function_ID";
                dba.AddParameter("@Function_ID", Function_ID);
            }
            return (int)dba.DBExecuteScalar(strSQL);
        }

        /// <summary>
        /// 更换菜单序列
        /// </summary>
        public static void changnodeseq(string Function_ID1, int Seq1, string Function_ID2, int Seq2)
        {
            // The same statement runs twice with different parameters; to swap two items the
            // caller passes each one's new Seq, for example A at 2 and B at 3 become (A, 3, B, 2).
            string strSQL = "UPDATE MenuM SET Seq = @Seq WHERE  Function_ID = @Function_ID";
            DBAccess dba = new DBAccess();
            // Both updates sit in one transaction so the two sequence values are committed
            // together.
            dba.BeginTransaction();

            dba.ClearParameter();
            dba.AddParameter("@Seq", Seq1);
            dba.AddParameter("@Function_ID", Function_ID1);
            dba.ExecuteNonQuery(strSQL);

            dba.ClearParameter();
            dba.AddParameter("@Seq", Seq2);
            dba.AddParameter("@Function_ID", Function_ID2);
            dba.ExecuteNonQuery(strSQL);

            dba.Commit();
        }

        /// <summary>
        /// 获取节点权限选项
        /// </summary>
        public static DataTable getFunctionData(string Function_ID, string Control_ID, string type)
        {
            DBAccess dba = new DBAccess();
            string strSQL = "";
            if (type == "U")
            {
                // Returns the PermissionM rows for one function that apply to the user, either
                // through the user's group and its descendant groups or granted to the user
                // directly.
                strSQL = "with tempTable (Group_ID) as (SELECT Group_ID"
                       + "                        from sysGroup where Group_ID = (SELECT top 1 Group_ID from sysUser where ID = @Control_ID  ) "
                       + "                        union all "
                       + "                        SELECT a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  "
                       + "                        ) select Group_ID into #sysGroup from tempTable order by Group_ID;"
                       + ""
                       + "                        SELECT * from PermissionM "
                       + "                        Where Function_ID = @Function_ID"
                       + "                        and ( Control_ID in (Select Group_ID from #sysGroup)"
                       + "                        OR Control_ID = @Control_ID )";
            }
            if (type == "G")
            {
                // Returns the PermissionM rows for one function granted to the group or any of its
                // descendant groups.
                strSQL = "with tempTable (Group_ID) as (select Group_ID from sysGroup where Group_ID = @control_ID"
                       + "                          union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID = b.Group_ID  "
                       + "                        ) select Group_ID into #sysGroup from tempTable order by Group_ID"
                       + "                        "
                       + "                        SELECT * FROM PermissionM where Function_ID = @Function_ID and Control_ID in (select Group_ID from #sysGroup)";
            }
            // Both parameters are bound whatever the type, so each branch's SQL finds the names it
            // uses.
            dba.AddParameter("@Control_ID", Control_ID);
            dba.AddParameter("@Function_ID", Function_ID);
            return dba.DBExecuteDataTable(strSQL);
        }
        #endregion
        #region 权限相关
        /// <summary>
        /// 删除菜单权限
        /// </summary>
        public static void deldata(DataTable dt)
        {
            DBAccess dba = new DBAccess();
            // Each row of dt must have Function_ID and Control_ID columns; values are trimmed
            // before binding, and only rows matching both are deleted.
            string strSQL = "DELETE FROM PermissionM where Function_ID = @Function_ID and Control_ID = @Control_ID";
            dba.BeginTransaction();
            foreach (DataRow dr in dt.Rows)
            {
                dba.ClearParameter();
                dba.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());
                dba.AddParameter("@Control_ID", dr["Control_ID"].ToString().Trim());
                dba.ExecuteNonQuery(strSQL);
            }
            dba.Commit();
        }
        /// <summary>
        /// 增加菜单权限
        /// </summary>
        public static int ADDdata(DataTable Function_IDdt, string Control_ID, string Control_Type)
        {
            int result = 0;
            string strSQL = " INSERT INTO PermissionM (Function_ID,Control_ID,Control_Type)"
                          + "                                VALUES (@Function_ID, @Control_ID, @Control_Type)";
            DBAccess dba = new DBAccess();
            dba.BeginTransaction();
            foreach (DataRow dr in Function_IDdt.Rows)
            {
                dba.ClearParameter();
                dba.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());
                dba.AddParameter("@Control_ID", Control_ID);
                dba.AddParameter("@Control_Type", Control_Type);
                // The same Control_ID and Control_Type are granted for every function in the
                // table, and the return value adds up the affected-row counts, so it is normally
                // the number of rows inserted.
                result += dba.ExecuteNonQuery(strSQL);
            }
            dba.Commit();
            return result;
        }
        /// <summary>
        /// 修改菜单权限
        /// </summary>
        public static int Editdata(DataTable Function_IDdt, string Control_ID, bool New_Flag, bool Delete_Flag, bool Modify_Flag, bool Export_Flag, string Modify_ID)
        {
            string strSQL = " UPDATE sysPermission SET New_Flag = @New_Flag , Delete_Flag = @Delete_Flag, Modify_Flag = @Modify_Flag, Export_Flag = @Export_Flag, Modify_ID = @Modify_ID WHERE Function_ID = @Function_ID AND Control_ID = @Control_ID ";
            int result = 0;
            DBAccess dba = new DBAccess();
            dba.BeginTransaction();
            foreach (DataRow dr in Function_IDdt.Rows)
            {
                // Rows whose trimmed Function_ID is "0" are skipped, so they neither run the
                // update nor add to the result.
                if (dr["Function_ID"].ToString().Trim() != "0")
                {
                    dba.ClearParameter();
                    dba.AddParameter("@Function_ID", dr["Function_ID"].ToString().Trim());
                    dba.AddParameter("@Control_ID", Control_ID);
                    dba.AddParameter("@New_Flag", New_Flag);
                    dba.AddParameter("@Delete_Flag", Delete_Flag);
                    dba.AddParameter("@Modify_Flag", Modify_Flag);
                    dba.AddParameter("@Export_Flag", Export_Flag);
                    dba.AddParameter("@Modify_ID", Modify_ID);
                    // Each update sets the same four flags and Modify_ID for one function, and the
                    // affected-row counts are summed into the return value.
                    result += dba.ExecuteNonQuery(strSQL);
                }
            }
            dba.Commit();
            return result;
        }
        #endregion
        #region ERP相关
        /// <summary>
        /// 查询ERP人员
        /// </summary>
        public static DataTable getErpUser(string last_name, string first_name, string user_id, string group_name)
        {
            SybaseAccess sybaseAccess = new SybaseAccess();
            // Every filter is a LIKE with the value wrapped in %, so an empty argument becomes
            // "%%" and matches every non-null value in that column.
            string strSQL = @"select user_id,last_name,first_name 
                                         from pc_user_def 
                                        where user_id    like @user_id
                                          and last_name  like @last_name
                                          and first_name like @first_name";
            sybaseAccess.ClearParameter();
            if (!string.IsNullOrEmpty(group_name.Trim()))
            {
                // The "=*" operator is the legacy Transact-SQL outer-join syntax; this query
                // replaces the plain one when a group name is given and adds a group-name filter.
                strSQL = @"select distinct pc_user_def.user_id,pc_user_def.last_name,pc_user_def.first_name 
                                        from pc_user_def,sys_grpmbr,sys_group
                                       where pc_user_def.user_id =* sys_grpmbr.user_id
                                         and sys_grpmbr.group_id =* sys_group.group_id
                                         and sys_group.group_name   like @group_name
                                         and pc_user_def.user_id    like @user_id
                                         and pc_user_def.last_name  like @last_name
                                         and pc_user_def.first_name like @first_name";
                // Name filters go through ConvertToISO before being wrapped in %, while user_id
                // below is passed as typed.
                sybaseAccess.AddParameter("@group_name", "%" + ConvertToISO(group_name) + "%");
            }
            sybaseAccess.AddParameter("@user_id", "%" + user_id + "%");
            sybaseAccess.AddParameter("@last_name", "%" + ConvertToISO(last_name) + "%");
            sybaseAccess.AddParameter("@first_name", "%" + ConvertToISO(first_name) + "%");
            return sybaseAccess.DBExecuteDataTable(strSQL);
        }

        /// <summary>
        /// 获取ERP用户组
        /// </summary>
        public static DataTable getERPGroup()
        {
            string strSQl = "select group_name as name from sys_group order by group_name";
            SybaseAccess sybaseAccess = new SybaseAccess();
            sybaseAccess.ClearParameter();
            return sybaseAccess.DBExecuteDataTable(strSQl);
        }

        /// <summary>
        /// 验证ERP用户工号            
        /// </summary>
        public static bool checkErpUser(string user_id)
        {
            int result = 0;
            SybaseAccess sybaseAccess = new SybaseAccess();
            string strSQL = @"select count(user_id)
                             from pc_user_def 
                            where user_id = @user_id";
            sybaseAccess.ClearParameter();
            // user_id is converted here, while getErpUser passes it unconverted, so the two
            // methods bind different strings for an id that contains non-ASCII characters.
            sybaseAccess.AddParameter("@user_id", ConvertToISO(user_id));
            // If the scalar's text does not parse as an int, TryParse leaves result at 0 and the
            // method returns false.
            int.TryParse(sybaseAccess.DBExecuteScalar(strSQL).ToString(), out result);
            if (result == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 将系统默认编码的字节按ISO-8859-1重新解释
        /// </summary>
        private static string ConvertToISO(string srcText)
        {
            // Each byte of the default code page's encoding becomes one character whose code
            // equals that byte, because ISO-8859-1 maps each byte 0 to 255 to the same code point;
            // ASCII text such as "abc" comes back unchanged, while a character encoded as two
            // bytes becomes two characters.
            byte[] dataBytes = System.Text.Encoding.Default.GetBytes(srcText);
            return System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(dataBytes);
        }
        #endregion
    }
}
