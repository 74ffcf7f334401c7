/*
 * Builds a read-only profile of the logged-in user from the first row of a user table. When the
 * user has a role, it also loads the group IDs that the role's data permission grants, asking
 * sysRolePO with the user's group when there is one.
 */
using System;
using System.Data;
using System.Collections.Generic;
using eAIWeb.BO.PO;

namespace eAIWeb.BO
{
	public class MUserInfo
	{
		public readonly string ID;
		public readonly string Name;
		public readonly string Acunt;
		public readonly string Group_ID;
		public readonly string Role_ID;

		/// <summary>
		/// Stays null when the user has no role or the permission lookup returns no rows.
		/// </summary>
		public readonly List<string> DataPremGroup_ID;

		/// <summary>
		/// 登入的使用者
		/// </summary>
		/// <param name="dt"></param>
		public MUserInfo(DataTable dt)
		{
			// Only row 0 is read, so dt must hold at least one row.
			ID = dt.Rows[0]["ID"].ToString();
			Name = dt.Rows[0]["Name"].ToString();
			Acunt = dt.Rows[0]["Acunt"].ToString();

			// A DBNull column gives an empty string from ToString, so a blank or missing value
			// leaves Group_ID null.
			if (dt.Rows[0]["Group_ID"] != null && !String.IsNullOrEmpty(dt.Rows[0]["Group_ID"].ToString().Trim()))
			{
				Group_ID = dt.Rows[0]["Group_ID"].ToString().Trim();
			}
			if (dt.Rows[0]["Role_ID"] != null && !String.IsNullOrEmpty(dt.Rows[0]["Role_ID"].ToString().Trim()))
			{
				Role_ID = dt.Rows[0]["Role_ID"].ToString().Trim();

				DataTable DT = null;
				if (dt.Rows[0]["Group_ID"] == null || String.IsNullOrEmpty(dt.Rows[0]["Group_ID"].ToString().Trim()))
				{
					DT = sysRolePO.GetDataPrem(dt.Rows[0]["Role_ID"].ToString().Trim());
				}
				else
				{
					DT = sysRolePO.GetDataPrem(dt.Rows[0]["Role_ID"].ToString().Trim(), dt.Rows[0]["Group_ID"].ToString().Trim());
				}
				if (DT != null && DT.Rows.Count > 0)
				{
					this.DataPremGroup_ID = new List<string>();
					foreach (DataRow row in DT.Rows)
					{
						this.DataPremGroup_ID.Add(row["Group_ID"].ToString());
					}
				}
			}
		}
	}
}
