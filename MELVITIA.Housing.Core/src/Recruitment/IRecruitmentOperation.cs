/*
 * Declares extract, publish, refresh and login-check tasks for job-recruitment websites. Each
 * takes a site address and credentials and returns a string. None takes an event callback, so
 * progress and errors reach the caller only through that string.
 */
using System.Data;

namespace MELVITIA.Housing.Core.Recruitment
{
    public interface IRecruitmentOperation
    {
        /// <summary>
        /// 提取人才网网站信息到指定dt
        /// </summary>
        /// <param name="siteUrl">人才网URL</param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="sourceDt"></param>
        /// <param name="dt"></param>
        string Extract(string siteUrl, string userName, string passWord, DataTable sourceDt, DataTable dt);

        /// <summary>
        /// Takes a site id along with the login URL, while the other methods take only a URL.
        /// </summary>
        string Publish(string siteId, string loginUrl, string userName, string passWord);

        string Refresh(string LoginUrl, string userName, string passWord);
        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="siteUrl"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        string VerifyLogin(string siteUrl, string userName, string passWord);
        
    }
}
