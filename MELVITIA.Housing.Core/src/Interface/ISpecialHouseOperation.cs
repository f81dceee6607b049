/*
 * Login returns the CookieCollection type that GetVillageInfo takes, so a keyword search of
 * compounds follows a login.
 */
using MELVITIA.HM.Contract;
using System.Collections.Generic;
using System.Net;

namespace MELVITIA.Housing.Core.Interface
{
    public interface ISpecialHouseOperation
    {
        List<VillageBaseInfo> GetVillageInfo(CookieCollection cc,string keyWord);

        CookieCollection Login();

        string GetAroundInfo(string villageName);
    }
}
