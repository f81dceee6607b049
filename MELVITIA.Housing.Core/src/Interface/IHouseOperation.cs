/*
 * Declares what each rental listing website must provide: copying listing rows from one DataTable
 * into another, checking a URL for disallowed phone numbers, and posting, refreshing, syncing,
 * deleting and pinning listings with a user name and password. Publish, refresh, verify-login and
 * sync report progress through an IHouseResEvent. Manage-center login and pinning drive a WinForms
 * WebBrowser that the caller supplies. Every action except the phone check returns a string.
 */
using MELVITIA.HM.Contract.Publish;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace MELVITIA.Housing.Core.Interface
{
    public interface IHouseOperation
    {
        /// <summary>
        /// 从一个dt中，抽取到指定的dt
        /// </summary>
        /// <param name="sourceDt"></param>
        /// <param name="dt"></param>
        string ExtractHouseRes(DataTable sourceDt, DataTable dt);

        /// <summary>
        /// 读取URL里信息，判断所提供的URL是否含有不合法的电话
        /// </summary>
        /// <param name="Url"></param>
        /// <returns>true - 包含不合法的电话 false - 不包含</returns>
        bool IsIllegalityByPhoneNumber(string Url);

        /// <summary>
        /// 发布房源返回网站ID及网络房源Id
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseResList"></param>
        /// <param name="events"></param>
        string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events);

        /// <summary>
        /// 刷新房源的信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="events"></param>
        string RefreshHouseRes(string userName, string passWord, IHouseResEvent events);

        /// <summary>
        /// Unlike LoginManageCenter, this takes no WebBrowser, so the caller supplies no browser
        /// control.
        /// </summary>
        string VerifyLogin(string userName, string passWord, IHouseResEvent events);

        /// <summary>
        /// Works on a single HouseResInfo, whereas publish and delete take a list.
        /// </summary>
        string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events);

        /// <summary>
        /// Takes no IHouseResEvent, so its only way to report back is the returned string.
        /// </summary>
        string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList);

        /// <summary>
        /// 登录出租房网站的管理中心
        /// </summary>
        /// <param name="web"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        string LoginManageCenter(WebBrowser web, string userName, string passWord);

        /// <summary>
        /// 房源置顶
        /// </summary>
        /// <param name="web"></param>
        /// <param name="UserName"></param>
        /// <param name="Phone"></param>
        /// <param name="HouseRes"></param>
        /// <returns></returns>
        string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes);

    }
}
