/*
 * Builds a read-only view of a logged-in user from a DataTable holding one or more permission rows
 * for that user. Identity, data-permission mode, group and role come from the first row. The
 * export, new, modify and delete rights are combined across all rows. When a role is present,
 * sysRolePO.GetDataPrem supplies the IDs of the groups whose data the user may see.
 */
using System;
using System.Collections.Generic;
using System.Data;
using eAIWeb.BO.PO;

namespace eAIWeb.BO
{
    /// <summary>
    /// UserInfo 的摘要描述
    /// </summary>
    public class UserInfo
    {
        public readonly string ID;
        public readonly string Name;
        public readonly string Acunt;
        public readonly bool IsExportAuth;
        public readonly bool IsNewAuth;
        public readonly bool IsModifyAuth;
        public readonly bool IsDeleteAuth;
        public readonly DataPermStatus DataPerm;
        public readonly string Group_ID;
        public readonly string Role_ID;
        public readonly List<string> DataPremGroup_ID;
        public enum DataPermStatus
        {
            Group,
            User,
            UserAndGroup,
            None
        };
        /// <summary>
        /// 初始化View物件
        /// </summary>
        /// <param name="dt"></param>
        public UserInfo(DataTable dt)
        {
            // The table must have at least one row; an empty table throws here.
            this.ID = dt.Rows[0]["ID"].ToString();
            this.Name = dt.Rows[0]["Name"].ToString();
            this.Acunt = dt.Rows[0]["Acunt"].ToString();

            this.IsExportAuth = false;
            this.IsNewAuth = false;
            this.IsModifyAuth = false;
            this.IsDeleteAuth = false;
            // Rights are ORed across rows: one row with Export_Flag false and another with true
            // give IsExportAuth true.
            foreach (DataRow dr in dt.Rows)
            {
                //權限
                if (Convert.ToBoolean(dr["Export_Flag"]))
                {
                    this.IsExportAuth = true;
                }
                if (Convert.ToBoolean(dr["New_Flag"]))
                {
                    this.IsNewAuth = true;
                }
                if (Convert.ToBoolean(dr["Modify_Flag"]))
                {
                    this.IsModifyAuth = true;
                }
                if (Convert.ToBoolean(dr["Delete_Flag"]))
                {
                    this.IsDeleteAuth = true;
                }
            }
            // Codes other than the four listed leave DataPerm at its default, Group, the enum's
            // first member.
            switch (dt.Rows[0]["Data_Perm"].ToString().Trim())
            {
                case "" :
                case "N":
                    this.DataPerm = DataPermStatus.None;
                    break;
                case "U":
                    this.DataPerm = DataPermStatus.User;
                    break;
                case "G":
                    this.DataPerm = DataPermStatus.Group;
                    break;
                case "UG":
                    this.DataPerm = DataPermStatus.UserAndGroup;
                    break;
            }
            // A DBNull or blank value leaves the field null.
            if (dt.Rows[0]["Group_ID"] != null && !string.IsNullOrEmpty(dt.Rows[0]["Group_ID"].ToString().Trim()))
            {
                this.Group_ID = dt.Rows[0]["Group_ID"].ToString().Trim();
            }
            if (dt.Rows[0]["Role_ID"] != null && !string.IsNullOrEmpty(dt.Rows[0]["Role_ID"].ToString().Trim()))
            {
                this.Role_ID = dt.Rows[0]["Role_ID"].ToString().Trim();
            }
            if (dt.Rows[0]["Role_ID"] != null && !string.IsNullOrEmpty(dt.Rows[0]["Role_ID"].ToString().Trim()))
            { 
                DataTable temp;
                // Without a group, the lookup uses the role alone; otherwise it narrows by both
                // role and group.
                if (dt.Rows[0]["Group_ID"] == null || string.IsNullOrEmpty(dt.Rows[0]["Group_ID"].ToString().Trim()))
                {
                    temp = sysRolePO.GetDataPrem(dt.Rows[0]["Role_ID"].ToString().Trim());
                }
                else
                {
                    temp = sysRolePO.GetDataPrem(dt.Rows[0]["Role_ID"].ToString().Trim(), dt.Rows[0]["Group_ID"].ToString().Trim());
                }
                // DataPremGroup_ID stays null when there is no role or the lookup returns no rows,
                // so callers must check for null rather than for an empty list.
                if (temp != null && temp.Rows.Count > 0)
                {
                    DataPremGroup_ID = new List<string>();
                    foreach (DataRow dr in temp.Rows)
                        this.DataPremGroup_ID.Add(dr["Group_ID"].ToString());
                }
            }
        }
    }
}
