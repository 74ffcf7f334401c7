/*
 * Static data-access helpers for roles in sysRole and for SysRoleDataPerm, which records the
 * groups each role may see. Each method creates its own DBAccess, adds named parameters and runs
 * one or more statements. Writes with several statements (role delete, permission save, sequence
 * swap) run inside one transaction that ends with Commit. Role and group trees are walked with
 * recursive SQL common table expressions over Parent_Role_ID and Parent_Group_ID. Seq orders roles
 * among siblings under the same parent.
 */
using System.Data;

namespace eAIWeb.BO.PO
{
    /// <summary>
    /// sysRolePO 的摘要说明
    /// </summary>
    public class sysRolePO
    {
        /// <summary>
        ///返回查询全部角色的datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetMenu()
        {
            DBAccess access = new DBAccess();
            string sql = "SELECT * FROM sysRole";
            // Returns every column of every role, with no filter or ordering.
            return access.DBExecuteDataTable(sql);
        }
        /// <summary>
        ///根据ID查询某个角色
        /// </summary>
        /// <returns></returns>
        public static DataTable GetNodeData(string Role_ID)
        {
            DBAccess access = new DBAccess();
            // Yields zero or one row, depending on whether the ID exists.
            string sql = "SELECT * FROM sysRole where Role_ID = @Role_ID";
            access.AddParameter("@Role_ID", Role_ID);
            return access.DBExecuteDataTable(sql);
        }
        /// <summary>
        /// 判断要不要删除
        /// </summary>
        /// <param name="Control_ID"></param>
        /// <returns></returns>
        public static int sysRoleDelcheck(string Control_ID)
        {
            // The result is the number of references to the role. Zero means nothing points at it.
            // For example, 2 sysPermission rows plus 3 users holding the role gives 5.
            int intResult = 0;

            DBAccess access = new DBAccess();

            string sql = @"SELECT COUNT(1) FROM sysPermission WHERE Control_ID = @Control_ID";
            access.AddParameter("@Control_ID", Control_ID);

            // COUNT returns an int in SQL Server, which is why the scalar can be unboxed directly
            // with (int).
            object objcount = access.DBExecuteScalar(sql);
            if (objcount != null)
            {
                intResult += (int)objcount;
            }
            
            sql = @"select COUNT(1) from sysUser where Role_ID = @Control_ID";
            access.AddParameter("@Control_ID", Control_ID);
            objcount = access.DBExecuteScalar(sql);
            if (objcount != null)
            {
                intResult += (int)objcount;
            }
            return intResult;
        }
        /// <summary>
        ///删除数据
        /// </summary>
        /// <param name="Role_ID">角色ID</param>
        public static void deldata(string Role_ID)
        {
            DBAccess access = new DBAccess();

            // Both deletes run in one transaction, so the role row and its data-permission rows
            // are committed together.
            access.BeginTransaction();

            string sql = "DELETE FROM sysRole WHERE Role_ID = @Role_ID";
             
            // Parameters are cleared before each statement so that every statement carries only
            // its own @Role_ID.
            access.ClearParameter();
            access.AddParameter("@Role_ID", Role_ID);
            access.ExecuteNonQuery(sql);

            sql= "DELETE FROM SysRoleDataPerm where Role_ID = @Role_ID";
            access.ClearParameter();
            access.AddParameter("@Role_ID", Role_ID);
            access.ExecuteNonQuery(sql);

            access.Commit();
        }
        /// <summary>
        /// 判断要添加的角色名字是不是已经存在
        /// </summary>
        /// <param name="Role_Name"></param>
        /// <returns></returns>
        public static int checkRoleName(string Role_Name)
        {
            string sql = "SELECT COUNT(1) FROM sysRole WHERE Role_Name = @Role_Name";
            DBAccess access = new DBAccess();
            access.AddParameter("@Role_Name", Role_Name);
            // A result above zero means the name is already used by at least one role. The cast
            // assumes the scalar is an int, which COUNT provides.
            return (int)access.DBExecuteScalar(sql);
        }
        /// <summary>
        ///要添加的角色信息
        /// </summary>
        /// <param name="Role_ID">角色ID</param>
        /// <param name="Parent_Role_ID">父级角色ID</param>
        /// <param name="Role_Name">角色名字</param>
        /// <param name="Role_Depiction">角色描述</param>
        public static int ADDRoledata(string Role_ID, string Parent_Role_ID, string Role_Name, string Role_Depiction, string Seq)
        {
            string sql = "INSERT INTO sysRole (Role_ID,Role_Name,Role_Depiction,Seq) VALUES(@Role_ID,@Role_Name,@Role_Depiction,@Seq)";
            DBAccess access = new DBAccess();
            // The parent column is written only when Parent_Role_ID is non-blank after trimming.
            // Otherwise the column is left out, so the new role gets whatever the table supplies
            // for Parent_Role_ID. A null Parent_Role_ID throws at Trim.
            if (!string.IsNullOrEmpty(Parent_Role_ID.Trim()))
            {
                sql = @"INSERT INTO sysRole (Role_ID,Parent_Role_ID,Role_Name,Role_Depiction,Seq) 
                                         VALUES(@Role_ID,@Parent_Role_ID,@Role_Name,@Role_Depiction,@Seq)";
                access.AddParameter("@Parent_Role_ID", Parent_Role_ID);
            }
            access.AddParameter("@Role_ID", Role_ID);
            access.AddParameter("@Role_Name", Role_Name);
                access.AddParameter("@Role_Depiction", Role_Depiction);
            access.AddParameter("@Seq", Seq);
            // Returns the affected row count, normally 1.
            return access.ExecuteNonQuery(sql);

        }
        /// <summary>
        ///要编辑的角色信息(关联父级角色)
        /// </summary>
        /// <param name="Role_ID">角色ID</param>
        /// <param name="Parent_Role_ID">父级角色ID</param>
        /// <param name="Role_Name">角色名字</param>
        /// <param name="Role_Depiction">角色描述</param>
        public static int EditRoledata(string Role_ID, string Parent_Role_ID, string Role_Name, string Role_Depiction)
        {
            string sql = "UPDATE sysRole SET Role_Name = @Role_Name, Role_Depiction = @Role_Depiction WHERE Role_ID = @Role_ID";
            DBAccess access = new DBAccess();
            // Unlike ADDRoledata, this check does not trim. An empty parent leaves the stored
            // Parent_Role_ID unchanged, so this method cannot detach a role from its parent.
            if (!string.IsNullOrEmpty(Parent_Role_ID))
            {
                sql = "UPDATE sysRole SET Role_Name = @Role_Name,Parent_Role_ID= @Parent_Role_ID, Role_Depiction = @Role_Depiction WHERE Role_ID = @Role_ID";
                access.AddParameter("@Parent_Role_ID", Parent_Role_ID);
            }
            access.AddParameter("@Role_ID", Role_ID);
            access.AddParameter("@Role_Name", Role_Name);
            access.AddParameter("@Role_Depiction", Role_Depiction);
            return access.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 获取角色数据权限
        /// </summary>
        /// <param name="Role_ID">角色ID</param>
        /// <returns></returns>
        public static DataTable GetDataPrem(string Role_ID)
        {
            // An empty Group_ID makes the two-argument overload use the query with no extra group
            // seed.
            return GetDataPrem(Role_ID, "");
        }
        /// <summary>
        /// 获取角色和子组数据权限
        /// </summary>
        /// <param name="Role_ID"></param>
        /// <param name="Group_ID"></param>
        /// <returns></returns>
        public static DataTable GetDataPrem(string Role_ID, string Group_ID)
        {
            // The first CTE collects the role and all of its descendant roles into the temp table
            // #sysRole. The second CTE starts from groups granted to any of those roles with type
            // 'G' and then adds every descendant group. For example, R1 has child R2, R2 is
            // granted G1, and G1 has child G2; the result is G1 and G2.
            string sql = @"with tempTable(Role_ID) as (
                           SELECT Role_ID FROM sysRole where Role_ID = @Role_ID
                           union all 
                           SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                           )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID;

                           with tempTable (Group_ID) as (
                           select Group_ID from sysGroup 
                           			where Group_ID in (select Child_Control_ID from SysRoleDataPerm 
                           					          where Role_ID IN (SELECT Role_ID FROM #sysRole)
                           						and Child_Control_Type = 'G')
                           union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                           ) select distinct Group_ID from tempTable order by Group_ID ";
            DBAccess access = new DBAccess();
            // When a Group_ID is given, that group is added to the starting set. It and its
            // descendants are returned even if no role grants it.
            if (!string.IsNullOrEmpty(Group_ID))
            {
                access.AddParameter("@Group_ID", Group_ID);
                sql = @"with tempTable(Role_ID) as (
                        SELECT Role_ID FROM sysRole where Role_ID = @Role_ID
                        union all 
                        SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                        )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID;
                        
                        with tempTable (Group_ID) as (
                        select Group_ID from sysGroup 
                        			where (Group_ID in (select Child_Control_ID 
                                                             from SysRoleDataPerm 
                        					            where Role_ID IN (SELECT Role_ID FROM #sysRole) 
                        					              and Child_Control_Type = 'G')
                                                or Group_ID = @Group_ID )
                        union all select a.Group_ID from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                        ) select distinct Group_ID from tempTable order by Group_ID ";
            }
            access.AddParameter("@Role_ID", Role_ID);
            return access.DBExecuteDataTable(sql);
        }   
        /// <summary>
        /// 查询角色相关的子角色相关的权限
        /// </summary>
        /// <param name="Role_ID"></param>
        /// <returns></returns>
        public static DataTable GetChildDataPrem(string Role_ID)
        {
            // The starting set is the children of Role_ID, not the role itself, so only
            // permissions inherited from descendant roles appear. Each group comes back with the
            // name of the granting role, and subgroups carry the same name. DISTINCT applies to
            // the pair, so a group reached through two roles appears once per role. This join does
            // not filter on Child_Control_Type.
            string sql = @"with tempTable(Role_ID) as (
                           SELECT Role_ID FROM sysRole where Parent_Role_ID = @Role_ID
                           union all 
                           SELECT a.Role_ID from sysRole a inner join tempTable b on a.Parent_Role_ID=b.Role_ID  
                           )select distinct Role_ID INTO #sysRole from tempTable order by Role_ID;

                            with tempTable (Group_ID,name) as (
                            	select sysGroup.Group_ID,
                            	(select sysRole.Role_Name from sysRole where sysRole.Role_ID = SysRoleDataPerm.Role_ID) as name from SysRoleDataPerm inner join sysGroup 
                            	on SysRoleDataPerm.Child_Control_ID = sysGroup.Group_ID
                                where SysRoleDataPerm.Role_ID in (SELECT Role_ID FROM #sysRole)
                                union all select a.Group_ID,b.name from sysGroup a inner join tempTable b on a.Parent_Group_ID=b.Group_ID  
                            ) select distinct Group_ID,name from tempTable order by name ";
            DBAccess access = new DBAccess();
            access.AddParameter("@Role_ID", Role_ID);
            return access.DBExecuteDataTable(sql);
        }
        /// <summary>
        /// 保存角色数据权限
        /// </summary>
        /// <param name="Role_ID">角色ID</param>
        /// <param name="dt">权限配置</param>
        public static void saveRolePrem(string Role_ID, DataTable dt)
        {
            // Saving replaces the role's whole permission set. All rows are deleted first, then
            // one 'G' row is inserted per DataTable row, all within one transaction. An empty
            // table therefore leaves the role with no data permissions.
            string sql = @" DELETE SysRoleDataPerm where Role_ID = @Role_ID ";
            DBAccess access = new DBAccess();
            access.BeginTransaction();
            access.AddParameter("@Role_ID", Role_ID);
            access.ExecuteNonQuery(sql);

            sql = @" INSERT INTO SysRoleDataPerm 
                      (Role_ID,Child_Control_Type,Child_Control_ID)
                    VALUES  (@Role_ID,'G',@Group_ID) ";

            foreach (DataRow dr in dt.Rows)
            {
                access.ClearParameter();
                access.AddParameter("@Role_ID", Role_ID);
                // The DataTable must have a Group_ID column. The value is trimmed before it is
                // stored.
                access.AddParameter("@Group_ID", dr["Group_ID"].ToString().Trim());
                access.ExecuteNonQuery(sql);
            }

            access.Commit();
        }
        /// <summary>
        /// 显示下拉框信息
        /// </summary>
        /// <returns></returns>
        public static DataTable ddlParent_Role()
        {
            string sql = "select Role_Name as Text,Role_ID as Value from sysRole";
            DBAccess access = new DBAccess();
            DataTable dt = access.DBExecuteDataTable(sql);
            // Adds a blank choice with a DBNull value. Rows.Add appends it, so it comes after the
            // roles in the list.
            DataRow drTemp = dt.NewRow();
            drTemp["Text"] = "";
            drTemp["Value"] = System.DBNull.Value;
            dt.Rows.Add(drTemp);

            return dt;
        }
        /// <summary>
        /// 确认节点序号
        /// </summary>
        /// <param name="Role_ID"></param>
        /// <returns></returns>
        public static int countseq(string Role_ID)
        {
            string sql;
            DBAccess access = new DBAccess();
            // A null or empty Role_ID targets top-level roles, meaning those whose Parent_Role_ID
            // is null.
            if (string.IsNullOrEmpty(Role_ID))
            {
                // The next Seq is one past the largest sibling Seq, or 0 when the parent has no
                // children. For example, siblings with Seq 0, 1 and 4 give 5.
                sql = "select ISNULL(max(Seq)+1,0)  as num from sysRole where Parent_Role_ID is null";
            }
            else
            {
                sql = "select ISNULL(max(Seq)+1,0) as num from sysRole where Parent_Role_ID = @Role_ID";
                access.AddParameter("@Role_ID", Role_ID);
            }
            return (int)access.DBExecuteScalar(sql);
        }
        /// <summary>
        /// 交换节点序号
        /// </summary>
        /// <param name="Role_ID1"></param>
        /// <param name="Seq1"></param>
        /// <param name="Role_ID2"></param>
        /// <param name="Seq2"></param>
        public static void changnodeseq(string Role_ID1, int Seq1, string Role_ID2, int Seq2)
        {
            // Each role receives the Seq passed with it. To swap two roles, the caller passes each
            // role's counterpart's old Seq. Both updates are committed together.
            string sql = "UPDATE sysRole SET Seq = @Seq WHERE  Role_ID = @Role_ID";
            DBAccess access = new DBAccess();
            access.BeginTransaction();
            access.ClearParameter();
            access.AddParameter("@Seq", Seq1);
            access.AddParameter("@Role_ID", Role_ID1);
            access.ExecuteNonQuery(sql);
            access.ClearParameter();
            access.AddParameter("@Seq", Seq2);
            access.AddParameter("@Role_ID", Role_ID2);
            access.ExecuteNonQuery(sql);
            access.Commit();
        }
    }
}
