/*
 * Wraps Active Directory access over LDAP and the tables that map directory accounts to system
 * users. CreateDS builds a DirectorySearcher from the domain and credentials in SysSetInfo and
 * returns it as a plain object, or null with the exception message. Callers pass that object to
 * IsExist or GetAccounts, which cast it back and overwrite its Filter. ConnectTest checks
 * credentials passed in directly instead of the stored settings. QueryAdAccount and QueryIsExist
 * query the database through DBAccess and compare account names in upper case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.DirectoryServices;
using System.Data;

namespace eAIWeb.BO
{
    public class AD
    {
        /// <summary>
        /// 判斷AD連結功能，在參數更新後提供測試
        /// </summary>
        /// <param name="domain">domain</param>
        /// <param name="account">account</param>
        /// <param name="pwd">pwd</param>
        /// <returns>bool</returns>
        public static bool ConnectTest(string domain, string account, string pwd)
        {
            // Any failure lands in the catch and becomes false, and the exception detail is
            // discarded. This covers a bad domain, rejected credentials and an unreachable server.
            try
            {
                using (DirectoryEntry domainDS = new DirectoryEntry(
                                                string.Format("LDAP://{0}",domain),
                                                account,
                                                pwd
                                                ))
                using (DirectorySearcher searchDS = new DirectorySearcher(domainDS))
                {
                    // The entry only binds when a search runs, so FindOne is what forces the
                    // connection and credential check. Its result is not used.
                    searchDS.FindOne();

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// 取得AD網域
        /// </summary>
        /// <returns>string</returns>
        public static string GetDomain()
        {
            SysSetInfo.SysSet set = SysSetInfo.GetSysSet();
            // Keeps only the first dot-separated label, so an ADDomain of "corp.example.local"
            // gives "corp". A value without a dot is returned whole. The result is the prefix that
            // IsExist expects before the backslash.
            return set.ADDomain.Split('.')[0];
        }

        /// <summary>
        /// 使用LDAP 首先採用AD帳號權限 若無設定採用系統帳號
        /// </summary>
        /// <returns>AD物件</returns>
        public static object CreateDS()
        {
            string err = "";
            // Callers of this overload get null on failure but cannot see the reason.
            return CreateDS(ref err);
        } 

        /// <summary>
        /// 使用LDAP 首先採用AD帳號權限 若無設定採用系統帳號
        /// </summary>
        /// <returns>AD物件</returns>
        public static object CreateDS(ref string err)
        {
            // Stays null unless both the bind and the test search succeed, so a null return always
            // comes with the reason in err.
            object responseValue = null;
            err = "";
            try
            {
                SysSetInfo.SysSet set = SysSetInfo.GetSysSet();

                DirectoryEntry domainDS = new DirectoryEntry(
                                                string.Format("LDAP://{0}",set.ADDomain), 
                                                set.ADAccount, 
                                                set.ADPWD
                                                );

                // The entry and searcher are not disposed here, because the searcher is handed to
                // the caller for later IsExist and GetAccounts calls.
                DirectorySearcher searchDS = new DirectorySearcher(domainDS);

                // Forces the bind, so bad settings throw here and land in the catch instead of
                // surfacing in a later search.
                searchDS.FindOne();

                responseValue = searchDS;
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return responseValue;
        }

        /// <summary>
        /// 判斷帳號是否存在AD
        /// </summary>
        /// <param name="directorySearcher">DS</param>
        /// <param name="adAccount">AD帳號</param>
        /// <returns>存在 true/不存在 false</returns>
        public static bool IsExist(object directorySearcher, string adAccount)
        {
            // With domain "corp" this is "corp\". The account must start with it, ignoring case,
            // or the method returns false without searching.
            string adDomain = string.Format("{0}\\", GetDomain());

            // Only a prefix at position 0 passes. An account without the prefix, or with it later
            // in the string, fails.
            if (adAccount.ToUpper().IndexOf(adDomain.ToUpper()) == 0)
            {
                DirectorySearcher searchDS = (DirectorySearcher)directorySearcher;

                // Strips the prefix and escapes backslash, asterisk, parentheses and NUL as LDAP
                // filter hex escapes, so "corp\a*b" searches for SAMAccountName=a\2ab. The
                // backslash is replaced first so the escapes added afterwards are not escaped
                // again. The Filter stays set on the shared searcher.
                searchDS.Filter = string.Format("(SAMAccountName={0})", adAccount.Substring(adDomain.Length).Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00"));

                if (searchDS.FindOne() != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 取得網域帳號
        /// </summary>
        /// <param name="directorySearcher">DS</param>
        /// <returns>帳號列表</returns>
        public static List<string> GetAccounts(object directorySearcher)
        {
            // The caller's searcher is changed in place, and its Filter and PageSize stay set
            // after this returns.
            DirectorySearcher searchDS = (DirectorySearcher)directorySearcher;
            
            searchDS.Filter = "(objectCategory=User)";
            // A non-zero PageSize makes the searcher fetch results page by page, so the list is
            // not cut off at a single server response.
            searchDS.PageSize = 1000;

            List<string> accountList = new List<string>();

            using (SearchResultCollection results = searchDS.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    // Each result is loaded again as a DirectoryEntry to read SAMAccountName. An
                    // entry without that property has a null Value, and ToString then throws.
                    accountList.Add(result.GetDirectoryEntry().Properties["SAMAccountName"].Value.ToString());
                }
            }

            return accountList;
        }

        /// <summary>
        /// 查詢 AD 帳號 在系統內所對應使用者
        /// </summary>
        /// <param name="account">AD 帳號</param>
        /// <returns>使用者清單</returns>
        public static DataTable QueryAdAccount(string account)
        {
            DBAccess dbAccess = new DBAccess();

            // Both the stored Acunt and the parameter are upper-cased, so the match ignores case.
            // Every sysUser row whose ID is linked to this account in sysAD is returned.
            string sql = @"SELECT * FROM sysUser
                              WHERE ID IN 
                              (SELECT ID 
                               FROM sysAD
                               WHERE UPPER(Acunt) = @Acunt)";

            dbAccess.AddParameter("@Acunt",account.ToUpper());

            return dbAccess.DBExecuteDataTable(sql);
        }

        /// <summary>
        /// 檢查 AD 帳號是否已被使用
        /// </summary>
        /// <param name="account">AD帳號</param>
        /// <returns>存在 true/不存在 false</returns>
        public static bool QueryIsExist(string account)
        {
            // An empty id excludes no user, so any row holding this account counts as taken.
            return QueryIsExist("",account);
        }

        /// <summary>
        /// 檢查 AD 帳號是否已被使用
        /// </summary>
        /// <param name="id">使用者ID</param>
        /// <param name="account">AD帳號</param>
        /// <returns>存在 true/不存在 false</returns>
        public static bool QueryIsExist(string id,string account)
        {
            DBAccess dbAccess = new DBAccess();

            System.Text.StringBuilder strSQL = new System.Text.StringBuilder(@"SELECT ID 
                                                    FROM sysAD
                                                    WHERE UPPER(Acunt) = @Acunt");
            // With an id, that user's own mapping is left out, so saving a user with an unchanged
            // account does not report the account as taken by someone else.
            if (id != "")
            {
                strSQL.Append(" AND ID <> @ID");
                dbAccess.AddParameter("@ID", id);
            }

            dbAccess.AddParameter("@Acunt", account.ToUpper());

            DataTable dt = dbAccess.DBExecuteDataTable(strSQL.ToString());

            // A null table is treated the same as no rows, so the method returns false.
            if (dt != null && dt.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
