/*
 * Reads the user activity log stored in sysUserTrack, joined to sysUser. It returns one page of
 * rows or the matching row count, and it also turns a page path into a readable menu label.
 * GetData and GetDataCount build the same WHERE clause from the same inputs, so the total count
 * matches the pages being shown. When DBAccess.GetDataPrem() is on, rows are limited to users in
 * the caller's permitted groups plus the caller's own entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace eAIWeb.BO.PO
{
    /// <summary>
    /// sysUserTrackPO 的摘要说明
    /// </summary>
    public class sysUserTrackPO
    {
        /// <summary>
        /// 根据条件获取用户轨迹数据
        /// </summary>
        /// <param name="StartIndex">起始数</param>
        /// <param name="EndIndex">截止数</param>      
        /// <param name="key">排序字段</param>
        /// <param name="sort">是否倒序</param>
        ///  <param name="Name">姓名</param>
        ///  <param name="Acunt">工作ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns></returns>
        public static DataTable GetData(int StartIndex, int EndIndex, string key, string sort, string Name, string Acunt, string StartTime, string EndTime, string User_ID, List<string> DataPremGroup_ID)
        {
            DBAccess access = new DBAccess();
            // "where 1 = 1" lets every optional filter be appended uniformly as " and ...".
            StringBuilder strs = new StringBuilder(@"Select * from ( SELECT Time,Name,IP,Message_Data
                        FROM sysUserTrack inner join sysUser on sysUser.ID =sysUserTrack.User_ID
                        where 1 = 1");
            // @User_ID is added on every call, even when no filter uses it. A null User_ID throws
            // here.
            access.AddParameter("@User_ID", User_ID.Trim());
            if (DBAccess.GetDataPrem())
            {
                if (DataPremGroup_ID != null && DataPremGroup_ID.Count > 0)
                {
                    List<string> groupParams = new List<string>();
                    for (int i = 0; i < DataPremGroup_ID.Count; i++)
                    {
                        // Each group ID gets its own numbered parameter. For example, {"A","B"}
                        // produces "in (@Group_ID0,@Group_ID1)", and the values travel as
                        // parameters rather than as SQL text.
                        groupParams.Add("@Group_ID" + i);
                        access.AddParameter("@Group_ID" + i, DataPremGroup_ID[i]);
                    }
                    strs.AppendFormat(" and (sysUser.Group_ID in ({0}) or sysUserTrack.User_ID =@User_ID)", string.Join(",", groupParams.ToArray()));
                }
                else if (!string.IsNullOrEmpty(User_ID))
                {
                    strs.Append(" and sysUserTrack.User_ID =@User_ID ");
                }
            }
            if (!string.IsNullOrEmpty(Name))
            {
                strs.Append(" and sysUser.Name like @Name ");
                // The % wrappers make this a contains match. Any % or _ typed by the user also
                // acts as a wildcard.
                access.AddParameter("@Name", "%" + Name + "%");
            }
            if (!string.IsNullOrEmpty(Acunt))
            {
                strs.Append(" and sysUser.Acunt like @Acunt");
                access.AddParameter("@Acunt", "%" + Acunt + "%");
            }
            // StartTime and EndTime are passed as trimmed strings, and both bounds are inclusive.
            // A null value throws at Trim.
            if (!string.IsNullOrEmpty(StartTime.Trim()))
            {
                strs.AppendFormat(" and Time >= @StartTime");
                access.AddParameter("@StartTime", StartTime.Trim());
            }
            if (!string.IsNullOrEmpty(EndTime.Trim()))
            {
                strs.AppendFormat(" and Time <= @EndTime ");
                access.AddParameter("@EndTime", EndTime.Trim());
            }

            // Wrapping the query as derived table "a" gives GridViewPaging a single source it can
            // sort by key and sort. @StartIndex and @EndIndex are added for the paging SQL it
            // produces.
            strs.Append(" ) a ");

            access.AddParameter("@StartIndex", StartIndex);
            access.AddParameter("@EndIndex", EndIndex);
            return access.DBExecuteDataTable(access.GridViewPaging(strs.ToString(), key, sort));
        }
        /// <summary>
        /// 根据条件获取用户轨迹数量
        /// </summary>
        /// <param name="Name">姓名</param>
        /// <param name="Acunt">工作ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns></returns>
        public static int GetDataCount(string Name, string Acunt, string StartTime, string EndTime, string User_ID, List<string> DataPremGroup_ID)
        {
            DBAccess access = new DBAccess();
            // Any filter added or changed here must also be changed in GetData, or the page count
            // will disagree with the rows shown.
            StringBuilder strs = new StringBuilder(@" Select count(1) FROM sysUserTrack inner join sysUser on sysUser.ID = sysUserTrack.User_ID where 1 = 1 ");
            access.AddParameter("@User_ID", User_ID.Trim());

            if (DBAccess.GetDataPrem())
            {
                if (DataPremGroup_ID != null && DataPremGroup_ID.Count > 0)
                {
                    List<string> groupParams = new List<string>();
                    for (int i = 0; i < DataPremGroup_ID.Count; i++)
                    {
                        groupParams.Add("@Group_ID" + i);
                        access.AddParameter("@Group_ID" + i, DataPremGroup_ID[i]);
                    }
                    strs.AppendFormat(" and (sysUser.Group_ID in ({0}) or sysUserTrack.User_ID =@User_ID)", string.Join(",", groupParams.ToArray()));
                }
                else if (!string.IsNullOrEmpty(User_ID))
                {
                    strs.Append(" and sysUserTrack.User_ID =@User_ID ");
                }
            }
            if (!string.IsNullOrEmpty(Name))
            {
                strs.Append(" and sysUser.Name like @Name ");
                access.AddParameter("@Name", "%" + Name + "%");
            }
            if (!string.IsNullOrEmpty(Acunt))
            {
                strs.Append(" and sysUser.Acunt like @Acunt ");
                access.AddParameter("@Acunt", "%" + Acunt + "%");
            }
            if (!string.IsNullOrEmpty(StartTime.Trim()))
            {
                strs.AppendFormat(" and Time >= @StartTime ");
                access.AddParameter("@StartTime", StartTime.Trim());
            }
            if (!string.IsNullOrEmpty(EndTime.Trim()))
            {
                strs.AppendFormat(" and Time <= @EndTime ");
                access.AddParameter("@EndTime", EndTime.Trim());
            }
            object obj = access.DBExecuteScalar(strs.ToString());
            // A null scalar is reported as zero matches.
            if (obj == null)
            {
                return 0;
            }
            return (int)obj;
        }
        /// <summary>
        /// 根据路径转化为功能名称
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="CultureValue"></param>
        /// <returns></returns>
        public static string GetFunctionPath(string Path, string CultureValue)
        {
            DBAccess access = new DBAccess();
            // The label has the form "Parent >> Child". Each part is taken from sysLanguageMenu
            // for the given culture and falls back to the sysMenu Name when no translation exists.
            string sql = @" SELECT (SELECT ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = b.Name AND L.CultureValue = @CultureValue),b.Name) as Name
                                FROM sysMenu b WHERE a.Parent_ID = b.Function_ID) + ' >> ' + ISNULL((SELECT L.Text FROM sysLanguageMenu L WHERE L.KeyValue = a.Name AND L.CultureValue = @CultureValue),a.Name) as Name FROM sysMenu a WHERE Path = @Path ";
            access.AddParameter("@Path", Path);
            access.AddParameter("@CultureValue", CultureValue);
            object obj = access.DBExecuteScalar(sql);
            if (obj == null)
            {
                // An unmatched path gives an empty string instead of null.
                return "";
            }
            return obj.ToString();
        }
    }
}
