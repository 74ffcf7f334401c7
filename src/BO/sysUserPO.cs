/*
 * Manages user accounts in sysUser and the uppercased directory account kept per user in sysAD.
 * GetData returns one sortable page of users, and GetDataCount counts the same filter so paging
 * totals agree. Adddata and editdata write the user row and optionally the sysAD row in one
 * transaction that shares the user's ID. deldata removes both rows for each ID in a
 * comma-separated list, and checkAcunt counts duplicate account names.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace eAIWeb.BO
{
    /// <summary>
    /// sysUserPO 的摘要说明
    /// </summary>
    public class sysUserPO
    {
        /// <summary>
        /// 获取用户信息数据
        /// </summary>
        ///  <param name="StartIndex">起始数</param>
        ///  <param name="EndIndex">截止数</param>      
        ///  <param name="key">排序字段</param>
        ///  <param name="sort">是否倒序</param>
        /// <param name="GrounpF">查询groupID</param>
        /// <param name="rolef">查询角色ID</param>
        ///  <param name="Namef">姓名</param>
        /// <param name="Acuntf">工作ID</param>
        /// <returns></returns>
        public static DataTable GetData(int StartIndex, int EndIndex, string key, string sort, string GrounpF, string rolef, string Namef, string Acuntf)
        {
            DBAccess access = new DBAccess();
            // Group name, role name and directory account are filled by correlated subqueries. A
            // user with no matching group, role or sysAD row gets null in that column.
            StringBuilder strs = new StringBuilder(@"select * from (select ID,Name,Acunt,Password,Group_ID,
                           (select Group_Name from sysGroup where sysGroup.Group_ID = sysUser.Group_ID ) as Group_Name,
                           Role_ID,(select Role_Name from sysRole where sysRole.Role_ID = sysUser.Role_ID ) as Role_Name,
                           (select Acunt from sysAD where sysAD.ID = sysUser.ID ) as AD_Account,
                           Modify_Time,On_Work_Flag,On_Trac_Flag from sysUser WHERE 1 = 1 ");
            // Blank filters are skipped. Group and role are exact matches and use the untrimmed
            // argument, while name and account use trimmed contains matches. A null argument
            // throws at Trim.
            if (!string.IsNullOrEmpty(GrounpF.Trim()))
            {
                strs.Append(" AND Group_ID = @Group_ID ");
                access.AddParameter("@Group_ID", GrounpF);
            }
            if (!string.IsNullOrEmpty(rolef.Trim()))
            {
                strs.Append(" AND Role_ID = @Role_ID ");
                access.AddParameter("@Role_ID", rolef);
            }
            if (!string.IsNullOrEmpty(Namef.Trim()))
            {
                strs.Append(" AND Name like @Namef");
                access.AddParameter("@Namef", "%" + Namef.Trim() + "%");
            }
            if (!string.IsNullOrEmpty(Acuntf.Trim()))
            {
                strs.Append(" AND Acunt like @Acuntf");
                access.AddParameter("@Acuntf", "%" + Acuntf.Trim() + "%");
            }

            access.AddParameter("@StartIndex", StartIndex);
            access.AddParameter("@EndIndex", EndIndex);
            // Closing the derived table "A" lets GridViewPaging page and sort the filtered users
            // as one source. It uses @StartIndex and @EndIndex, which are added above.
            strs.Append(") A");
            return access.DBExecuteDataTable(access.GridViewPaging(strs.ToString(), key, sort));
        }
        /// <summary>
        /// 获取用户数量
        /// </summary>
        /// <param name="GrounpF">查询GrounpID</param>
        /// <param name="rolef">查询roleID</param>
        /// <param name="Namef">姓名</param>
        /// <param name="Acuntf">工作ID</param>
        /// <returns></returns>
        public static int GetDataCount(string GrounpF, string rolef, string Namef, string Acuntf)
        {
            DBAccess access = new DBAccess();
            // This repeats GetData's filters without the subqueries, because only the count is
            // needed.
            StringBuilder strs = new StringBuilder("select count(1) from sysUser where 1 = 1 ");
            if (!string.IsNullOrEmpty(GrounpF.Trim()))
            {
                strs.Append(" AND Group_ID = @Group_ID ");
                access.AddParameter("@Group_ID", GrounpF);
            }
            if (!string.IsNullOrEmpty(rolef.Trim()))
            {
                strs.Append(" AND Role_ID = @Role_ID ");
                access.AddParameter("@Role_ID", rolef);
            }
            if (!string.IsNullOrEmpty(Namef.Trim()))
            {
                strs.Append(" AND Name like @Namef");
                access.AddParameter("@Namef", "%" + Namef.Trim() + "%");
            }
            if (!string.IsNullOrEmpty(Acuntf.Trim()))
            {
                strs.Append(" AND Acunt like @Acuntf");
                access.AddParameter("@Acuntf", "%" + Acuntf.Trim() + "%");
            }
            object obj = access.DBExecuteScalar(strs.ToString());
            if (obj == null)
            {
                return 0;
            }
            return (int)obj;
        }
        /// <summary>
        ///添加用户
        /// </summary>
        /// <param name="Name">姓名</param>
        /// <param name="Acunt">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="Group_ID">所属机构</param>
        /// <param name="Role_ID">角色</param>
        /// <param name="On_Work_Flag">是否在职</param>
        /// <param name="On_Trac_Flag">是否签入</param>
        /// <param name="Create_ID">创建人</param>
        public static int Adddata(string Name, string Acunt, string Password, 
            string Group_ID, string Role_ID, 
            bool On_Work_Flag,
            bool On_Trac_Flag,
            string Create_ID, string adAccount)
        {
            int iResult = 0;
            DBAccess access = new DBAccess();
            access.BeginTransaction();
            // One generated GUID becomes the ID of both the sysUser row and the sysAD row, which
            // is how the two are linked.
            Guid newId = Guid.NewGuid();
            StringBuilder strs = new StringBuilder(@"INSERT INTO sysUser ")
               .Append(" ([ID],[Name],[Acunt],[Password],[Group_ID],[Role_ID],[Create_ID],[On_Work_Flag],[On_Trac_Flag]) VALUES  ")
               .Append(" (@ID, @Name ,@Acunt ,@Password, ");
            // An empty Group_ID or Role_ID is written as the literal null with no parameter. The
            // check is exact, so a value of only spaces is passed through as an ID, unlike in
            // editdata.
            if (Group_ID == "")
            {
                strs.Append(" null ,");
            }
            else
            {
                access.AddParameter("@Group_ID", Group_ID);
                strs.Append(" @Group_ID ,");
            }
            if (Role_ID == "")
            {
                strs.Append(" null ,");
            }
            else
            {
                access.AddParameter("@Role_ID", Role_ID);
                strs.Append(" @Role_ID, ");
            }
            strs.Append(" @Create_ID, @On_Work_Flag,@On_Trac_Flag)");
            access.AddParameter("@ID", newId);
            access.AddParameter("@Name", Name);
            access.AddParameter("@Acunt", Acunt);
            access.AddParameter("@Password", Password);
            access.AddParameter("@Create_ID", Create_ID);
            access.AddParameter("@On_Work_Flag", On_Work_Flag);
            access.AddParameter("@On_Trac_Flag", On_Trac_Flag);
            iResult += access.ExecuteNonQuery(strs.ToString());

            // The directory account is stored uppercased and only when non-empty. The return value
            // is the rows written, normally 1 or 2.
            if (adAccount != "")
            {
                access.ClearParameter();
                strs = new StringBuilder(@"INSERT INTO sysAD
                                          (
                                            [ID]
                                           ,[Acunt]
                                          )
                                          VALUES
                                          (
                                            @ID
                                           ,@Acunt
                                          )");

                access.AddParameter("@ID", newId);
                access.AddParameter("@Acunt", adAccount.ToUpper());
                iResult += access.ExecuteNonQuery(strs.ToString());
            }
            access.Commit();
            return iResult;
        }
        /// <summary>
        /// 编辑用户
        /// </summary>
        /// <param name="id">用户ID</param>
        /// <param name="Name">姓名</param>
        /// <param name="Acunt">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="Group_ID">所属机构</param>
        /// <param name="Role_ID">角色</param>
        /// <param name="On_Work_Flag">是否在职</param>
        /// <param name="On_Trac_Flag">是否签入</param>
        /// <param name="Modify_ID">修改人</param>
        public static int editdata(string id, string Name, string Acunt, string Password,
            string Group_ID, string Role_ID, 
            bool On_Work_Flag,
            bool On_Trac_Flag,
            string Modify_ID, string adAccount)
        {
            int iResult = 0;
            DBAccess access = new DBAccess();
            access.BeginTransaction();

            StringBuilder strs = new StringBuilder(@"UPDATE sysUser SET")
                .Append(" Name = @Name , Acunt = @Acunt , Password = @Password ");
            // Blank values after trimming clear the group or role to null. Modify_Time comes from
            // the database clock through getdate().
            if (Group_ID.Trim() == "")
            {
                strs.Append(" ,Group_ID = null ");
            }
            else
            {
                access.AddParameter("@Group_ID", Group_ID);
                strs.Append(" ,Group_ID = @Group_ID ");
            }
            if (Role_ID.Trim() == "")
            {
                strs.Append(" ,Role_ID = null ");
            }
            else
            {
                access.AddParameter("@Role_ID", Role_ID);
                strs.Append(" ,Role_ID = @Role_ID ");
            }
            strs.Append(" ,Modify_ID = @Modify_ID ,Modify_Time = getdate() , On_Work_Flag = @On_Work_Flag , On_Trac_Flag = @On_Trac_Flag"); 
            strs.Append(" WHERE  id = @id");
            access.AddParameter("@id", id);
            access.AddParameter("@Name", Name);
            access.AddParameter("@Acunt", Acunt);
            access.AddParameter("@Password", Password);
            access.AddParameter("@Modify_ID", Modify_ID);
            access.AddParameter("@On_Work_Flag", On_Work_Flag);
            access.AddParameter("@On_Trac_Flag", On_Trac_Flag);
            iResult += access.ExecuteNonQuery(strs.ToString());

            // The statement updates the sysAD row if the user already has one and inserts it
            // otherwise. An empty adAccount leaves any existing sysAD row untouched.
            if (adAccount != "")
            {
                access.ClearParameter();
                strs = new StringBuilder(@"IF (SELECT COUNT(*) FROM sysAD WHERE ID = @ID) > 0 
                                             UPDATE sysAD SET Acunt = @Acunt WHERE ID = @ID
                                          ELSE
                                             INSERT INTO sysAD ([ID],[Acunt]) VALUES(@ID,@Acunt)");

                access.AddParameter("@ID", id);
                access.AddParameter("@Acunt", adAccount.ToUpper());
                iResult += access.ExecuteNonQuery(strs.ToString());
            }
            access.Commit();
            return iResult;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="ID"></param>
        public static void deldata(string ID)
        {
            DBAccess access = new DBAccess();
            access.BeginTransaction();
            string str = ID.Trim();
            // ID may hold several IDs separated by commas. Only the whole string is trimmed, so
            // spaces after commas stay in the individual IDs.
            string[] arr = str.Split(',');
            string csql = @"DELETE FROM sysUser WHERE ID = @ID";
            string adsql = @"DELETE FROM sysAD WHERE ID = @ID";
            foreach (string newId in arr)
            {
                access.ClearParameter();
                access.AddParameter("@ID", newId);
                access.ExecuteNonQuery(csql);
                // The same @ID parameter serves both deletes. Every user and its sysAD row are
                // removed within one committed transaction.
                access.ExecuteNonQuery(adsql);
            }
            access.Commit();
        }

        /// <summary>
        /// 返回 某帐户是否存在
        /// </summary>
        /// <param name="Acunt">帐户</param>
        /// <returns></returns>
        public static int checkAcunt(string Acunt)
        {
            DBAccess access = new DBAccess();
            StringBuilder strs = new StringBuilder("SELECT COUNT(Acunt)  FROM sysUser WHERE Acunt = @Acunt");
            access.AddParameter("@Acunt", Acunt);
            // A result above zero means the account name is already taken.
            return (int)access.DBExecuteScalar(strs.ToString());
        }
    }
}
