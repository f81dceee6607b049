/*
 * Publishes, refreshes and pre-fills property listings on one listing site by sending URL-encoded
 * form posts through a per-instance HttpHelper. PublishHouseRes logs in with VerifyLogin, loads
 * the site's XML config into hcm, then routes each listing by sale or rent and by suite type to
 * one of four Publish methods. Each of those may upload pictures, builds the form body with a
 * Get...PostString builder, posts it, checks the response for a success marker and reports the
 * success through the event sink. The builders read hcm and overwrite the shared m_floorinfo, so
 * hcm must be loaded before any builder runs. FinePublish feeds the same builders' output into a
 * WebBrowser form instead of posting it, and LoginManageCenter passes the login cookies on to a
 * browser control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.PropertiesClass;
using System.Windows.Forms;
using MELVITIA.HM.Contract.Publish;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using System.Data;
namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// Implements IHouseOperation for one site. Instances share the static site properties, but
    /// each keeps its own HttpHelper, config lookup, event sink and floor info.
    /// </summary>
    public class _YES515_Operation:IHouseOperation
    {
        /// <summary>
        /// Event sink from the last PublishHouseRes call. InsertPublishRecord reports successes
        /// through it and does nothing while it is null.
        /// </summary>
        private IHouseResEvent m_events;
        /// <summary>
        /// Lookup of site-side values loaded from the site's XML config. Only PublishHouseRes and
        /// FinePublish create it, and every post-string builder calls it, so a builder reached
        /// before either of them hits a null field.
        /// </summary>
        HouseConfigManage hcm;
        /// <summary>
        /// One helper per instance. UploadPic and LoginManageCenter read its cookie container after
        /// VerifyLogin has posted through this same helper.
        /// </summary>
        HttpHelper hh=new HttpHelper();
        /// <summary>
        /// Static, so the city id and city subdomain loaded by the first instance serve every later
        /// instance in the process.
        /// </summary>
        private static SiteProperties m_siteproperties;
        /// <summary>
        /// Key passed to Common.GetSiteProperties and written as the SiteId of each publish record.
        /// </summary>
        private string SITE_ID = "YES515";
        /// <summary>
        /// Current and total floor of the listing being built. Each builder overwrites it just
        /// before formatting, so it only ever holds the most recent listing's floors.
        /// </summary>
        FloorInfo m_floorinfo;
        public _YES515_Operation()
        {
            // Loads the properties only while the static is still null; later constructors skip
            // the call.
            if (m_siteproperties == null) { m_siteproperties = Common.GetSiteProperties(SITE_ID); }
        }
        #region IHouseOperation 成员

        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            throw new NotImplementedException();
        }

        public bool IsIllegalityByPhoneNumber(string Url)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns one line per handled listing, each ending in "&amp;\r\n", or a single failure
        /// string when login fails or anything in the loop throws.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList, IHouseResEvent events)
        {
            string result = "";
            try
            {
                // Stored before any publishing so InsertPublishRecord can report each success of
                // this call.
                m_events = events;
                // Login comes first. Any result other than exactly "成功" stops the call before the
                // config is loaded or anything is posted, and the login message comes back with a
                // failure prefix.
                string loginResult = VerifyLogin(userName, passWord, null);
                if (!loginResult.Equals("成功")) { return "发布失败：" + loginResult; }
                // Reloaded on every call. The builders look up district, business area, room type
                // and decoration values through it.
                hcm = new HouseConfigManage(System.IO.Path.Combine(Common.ConfigDir, "YES515_Config.xml"));
                foreach (HouseResInfo hri in houseResList)
                {
                    // Only "出售" selects the sale branch; any other PublishType takes the rental
                    // branch. A null PublishType throws and ends up in the catch below.
                    if (hri.PublishType.Equals("出售"))
                    {
                        // Residential kinds go to PublishSaleHouse. Offices, factories/warehouses
                        // and shop-like kinds share PublishSaleXzlHouse with a form prefix and
                        // sort type; for example, "厂房" posts cfSale.* fields with sortType=cf. A
                        // SuiteType that matches no case adds no line to the result.
                        switch (hri.SuiteType)
                        {
                            case "住宅":
                            case "别墅":
                            case "其他":
                            case "楼中楼":
                                result += hri.Title + "，发布结果：【" + PublishSaleHouse(hri) + "】&\r\n";
                                break;
                            case "写字楼":
                                result += hri.Title + "，发布结果：【" + PublishSaleXzlHouse(hri,"xzlSale","xzl") + "】&\r\n";
                                break;
                            case "厂房":
                            case "仓库":
                                result += hri.Title + "，发布结果：【" + PublishSaleXzlHouse(hri,"cfSale","cf") + "】&\r\n";
                                break;
                            case "商铺":
                            case "店面":
                            case "商场":
                            case "土地":
                            case "车位":
                                result += hri.Title + "，发布结果：【" + PublishSaleXzlHouse(hri,"spSale","sp") + "】&\r\n";
                                break;
                        }
                    }
                    else
                    {
                        // Same grouping as the sale branch, using the rental publishers and the
                        // Rent prefixes.
                        switch (hri.SuiteType)
                        {
                            case "住宅":
                            case "别墅":
                            case "其他":
                            case "楼中楼":
                                result += hri.Title + "，发布结果：【" + PublishRentHouse(hri) + "】&\r\n";
                                break;
                            case "写字楼":
                                result += hri.Title + "，发布结果：【" + PublishRentXzlHouse(hri, "xzlRent","xzl") + "】&\r\n";
                                break;
                            case "厂房":
                            case "仓库":
                                result += hri.Title + "，发布结果：【" + PublishRentXzlHouse(hri, "cfRent","cf") + "】&\r\n";
                                break;
                            case "商铺":
                            case "店面":
                            case "商场":
                            case "土地":
                            case "车位":
                                result += hri.Title + "，发布结果：【" + PublishRentXzlHouse(hri,"spRent","sp") + "】&\r\n";
                                break;
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // An exception stops the remaining listings, and the lines already gathered in
                // result are not returned; only this failure text is.
                return "发布失败，" + e1.Message;
            }
            return result;
        }
        #region 发布写字楼、厂房和商铺
        /// <summary>
        /// Returns "发布成功" only when the response text contains that marker. Any other response
        /// gives a plain failure, and an exception gives a failure string with the exception
        /// message appended.
        /// </summary>
        string PublishSaleXzlHouse(HouseResInfo hri,string HouseType,string SortType)
        {
            try
            {
                string picInfo = "";
                // Pictures are uploaded before the form is posted, because the form carries the
                // uploaded paths in its imgs and zhutu fields.
                if (hri.HousePic.Count > 0)
                {
                    picInfo = UploadPic(hri);
                }
                string points = GetSaleXzlHousePostString(hri, HouseType, SortType);
                points +=picInfo;
                // Posted to the sale endpoint under the city subdomain from
                // m_siteproperties.CityStr.
                string s = hh.PostDataToUrl(points, "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/salepublic");
                if (!s.Contains("发布成功")) { return "发布失败"; }
                // Recorded only after the success marker has been seen.
                InsertPublishRecord(hri);
                return "发布成功";
            }
            catch(Exception ex)
            {
                return "发布失败,"+ex.Message ;
            }
        }
        /// <summary>
        /// Reports a success to m_events with a link to the sale or rent management list, the same
        /// lists RefreshHouseRes walks. Nothing happens when no sink is set.
        /// </summary>
        void InsertPublishRecord(HouseResInfo hri)
        {
            if (m_events != null)
            {
                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = "成功";
                // "出售" picks the sale list and everything else the rent list, matching the
                // dispatch in PublishHouseRes.
                psi.PublishedUrl = "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/" + (hri.PublishType.Equals("出售") ? "mamagersale" : "managerent");
                psi.SiteId = SITE_ID;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
        }
        /// <summary>
        /// Builds the body for selling offices, factories or shops: a shared template written with
        /// the xzlSale prefix, followed by extra fields chosen by SuiteType. HouseType has to match
        /// the SuiteType group (xzlSale for 写字楼, cfSale for 厂房/仓库, spSale for the shop kinds),
        /// because the extra fields carry their own fixed prefix.
        /// </summary>
        string GetSaleXzlHousePostString(HouseResInfo hri,string HouseType,string SortType)
        {
            // Area and Road are inserted into the form as returned by hcm, unencoded. Decorate is
            // URL-encoded below.
            string Area = hcm.GetValueByName("区域", hri.AreaAddress);
            string Road = hcm.GetValueByName("商圈", hri.RoadAddress);
            string Decorate = hcm.GetValueByName("装修", hri.DecorateDegree);
            // Fills m_floorinfo, which is read below for suozaiFloor and floor.
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            // The sale price comes from Common.SetPrice applied to the whole listing; the rental
            // builders use SetRentPrice instead.
            int Price = Common.SetPrice(hri);
            // Placeholder indexes line up by position with the arguments of the string.Format call
            // below. A new field needs both a placeholder and an argument in the same slot, or
            // string.Format throws for an index past the argument list.
            string points = "sortType={0}"
                +"&xzlSale.cityId={1}"
                +"&xzlSale.zoneId={2}"
                +"&xzlSale.streetId={3}"
                +"&xzlSale.title={4}"
                + "&xzlSale.address={5}"
                +"&xzlSale.maps={6}"
                +"&xzlSale.zhuangxiu={7}"
                + "&xzlSale.suozaiFloor={8}"
                + "&xzlSale.floor={9}"
                + "&xzlSale.acreage={10}"
                + "&xzlSale.myPrice={11}"
                + "&xzlSale.age={12}"
                + "&xzlSale.zhandiArea={13}"
                + "&xzlSale.content={14}"
                + "&xzlSale.linkman={15}"
                + "&xzlSale.mobphone={16}"
                + "&xzlSale.telephone={17}"
                + "&xzlSale.ifIndexHide={18}"
                + "&xzlSale.ifGrounding={19}"
                + "&submit={20}";
            // The prefix is swapped before formatting so that the Replace never touches user text
            // inserted by string.Format. For example, HouseType "spSale" turns "&xzlSale.title="
            // into "&spSale.title=".
            points=points.Replace("xzlSale", HouseType);
            // Free text is URL-encoded as UTF-8, so a '&' or '=' inside a title or memo cannot
            // split the body into extra fields. Numbers, floors and the phone number go in raw.
            points= string.Format(points, SortType, 
                m_siteproperties.CityID, 
                Area,
                Road, 
                HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("utf-8")), 
                "", 
                HttpUtility.UrlEncode(Decorate, Encoding.GetEncoding("utf-8")), 
                m_floorinfo.CurrentFloor, 
                m_floorinfo.TotalFloor,
                hri.BuildingArea, 
                Price,
                hri.BuildingTime, 
                "",
                HttpUtility.UrlEncode(hri.Memo,Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("utf-8")), 
                hri.UserInfo.Phone, 
                "", 
                "1", 
                "1", 
                HttpUtility.UrlEncode("发布", Encoding.GetEncoding("utf-8"))
            );//共21个参数
                // Adds fields that exist only for one kind of property. For a SuiteType outside
                // these cases, nothing is appended.
                string points2 = "";
                switch (hri.SuiteType)
                { 
                    // Office fields: a fixed use and sale type, "请选择" for lease term and
                    // ownership, and the village name sent as the album name.
                    case "写字楼":
                        points2 = "&xzlSale.yongtu={0}"
                        +"&xzlSale.type={1}"
                         +"&xzlSale.shangquan={2}"
                         +"&xzlSale.nianxian={3}"
                         +"&xzlSale.wuye={4}"
                         +"&xzlSale.wuyefei={5}"
                          +"&xzlSale.cenggao={6}"
                         +"&xzlSale.chanquan={7}"
                         +"&xzlSale.albumname={8}";
                        points2 = string.Format(points2,
                            HttpUtility.UrlEncode("商住两用",Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("出售",Encoding.GetEncoding("utf-8")),
                            "",
                            HttpUtility.UrlEncode("请选择",Encoding.GetEncoding("utf-8"))
                            ,"",//物业
                            "",//物业费
                            "",//层高
                            HttpUtility.UrlEncode("请选择",Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode(hri.VillageName,Encoding.GetEncoding("utf-8"))//小区名称
                            );
                        break;
                    // Factory and warehouse fields: the village name as the park, a fixed
                    // structure, the listing's own SuiteType as the kind, and "0" for peidian.
                    case "厂房":
                    case "仓库":
                        points2 = "&cfSale.yuanqu={0}"
                        + "&cfSale.cengArea={1}"
                        + "&cfSale.zongJzArea={2}"
                        + "&cfSale.shiyongArea={3}"
                        + "&cfSale.kongdiArea={4}"
                        + "&cfSale.biaozhunGao={5}"
                        + "&cfSale.jiegou={6}"
                        + "&cfSale.leixing={7}"
                        + "&cfSale.type={8}"
                        + "&cfSale.chanquan={9}"
                        + "&cfSale.peidian={10}";
                        points2 = string.Format(points2,
                            HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")),
                            "",
                            "",
                            "",
                            "",
                            "",
                            HttpUtility.UrlEncode("砖混结构", Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode(hri.SuiteType, Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("出售", Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("请选择", Encoding.GetEncoding("utf-8")),
                            "0");
                        break;
                    // Shop-like fields: the village name as the park, "不限" for trade and kind, and
                    // a fixed sale type and ownership.
                    case "商铺":
                    case "店面":
                    case "商场":
                    case "土地":
                    case "车位":
                        points2 = "&spSale.yuanqu={0}"
                            + "&spSale.hangye={1}"
                            + "&spSale.leixing={2}"
                            + "&spSale.zongArea={3}"
                            + "&spSale.cangkuArea={4}"
                            + "&spSale.type={5}"
                            + "&spSale.chanquan={6}";
                        points2 = string.Format(points2,
                            HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("不限", Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("不限", Encoding.GetEncoding("utf-8")),
                            "",
                            "",
                            HttpUtility.UrlEncode("出售", Encoding.GetEncoding("utf-8")),
                            HttpUtility.UrlEncode("请选择", Encoding.GetEncoding("utf-8")));
                        break;
                }
                points += points2;
                return points;
        }

        /// <summary>
        /// Rental counterpart of PublishSaleXzlHouse. It runs the same sequence of picture upload,
        /// post, marker check and record, but posts to the rent endpoint.
        /// </summary>
        string PublishRentXzlHouse(HouseResInfo hri, string Type, string SortType)
        {
            try
            {
                string picInfo = "";
                if (hri.HousePic.Count > 0)
                {
                    picInfo = UploadPic(hri);
                }
                string points = GetRentXzlPostString(hri, Type, SortType);
                points += picInfo;
                string s = hh.PostDataToUrl(points, "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/rentpublic");
                if (!s.Contains("发布成功")) { return "发布失败"; }
                InsertPublishRecord(hri);
                return "发布成功";
            }
            catch(Exception e1)
            {
                return "发布失败,"+e1.Message;
            }

        }
        /// <summary>
        /// Builds the rental body for offices, factories and shops. Unlike the sale template, the
        /// shared part also sends the village name as albumname and fixed deposit, payment, rental
        /// type and lease values.
        /// </summary>
        string GetRentXzlPostString(HouseResInfo hri, string Type, string SortType)
        {
            string Area = hcm.GetValueByName("区域", hri.AreaAddress);
            string Road = hcm.GetValueByName("商圈", hri.RoadAddress);
            string Decorate = hcm.GetValueByName("装修", hri.DecorateDegree);
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            // The rental price is derived by Common.SetRentPrice from the price, its unit and the
            // building area.
            int Price = Common.SetRentPrice(hri.Price,hri.Units,hri.BuildingArea);
            string points = "sortType={0}"
                   + "&xzlRent.cityId={1}"
                   + "&xzlRent.zoneId={2}"
                   + "&xzlRent.streetId={3}"
                   + "&xzlRent.title={4}"
                   + "&xzlRent.albumname={5}"
                   + "&xzlRent.address={6}"
                   + "&xzlRent.maps={7}"
                   + "&xzlRent.zhuangXiu={8}"
                   + "&xzlRent.suoZaiFloor={9}"
                   + "&xzlRent.floor={10}"
                   + "&xzlRent.ya={11}"
                   + "&xzlRent.fu={12}"
                   + "&xzlRent.type={13}"
                   + "&xzlRent.area={14}"
                   + "&xzlRent.price={15}"
                   + "&xzlRent.age={16}"
                   + "&xzlRent.zhuQi={17}"
                   + "&xzlRent.content={18}"
                   + "&xzlRent.linkMan={19}"
                   + "&xzlRent.mobphone={20}"
                   + "&xzlRent.ifGrounding={21}"
                   + "&Submit={22}";
            // The prefix is renamed before formatting, as in the sale builder. For example, Type
            // "cfRent" gives "&cfRent.title=".
            points = points.Replace("xzlRent", Type);
            // Every listing gets ya=1, fu=3, a whole-unit rental type and a one-year term. Only
            // the descriptive fields vary between listings.
            points = string.Format(points, SortType,
                m_siteproperties.CityID,
                Area,
                Road,
                HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("utf-8")),
                "",
                HttpUtility.UrlEncode(Decorate, Encoding.GetEncoding("utf-8")),
                m_floorinfo.CurrentFloor,
                m_floorinfo.TotalFloor,
                "1",
                "3",
                HttpUtility.UrlEncode("整租", Encoding.GetEncoding("utf-8")),
                hri.BuildingArea,
                Price,
                hri.BuildingTime,
                HttpUtility.UrlEncode("一年", Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.Memo, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("utf-8")),
                hri.UserInfo.Phone,
                "1",
                HttpUtility.UrlEncode("发布", Encoding.GetEncoding("utf-8"))
            );//共23个参数
            string points2 = "";
            // Extra fields per property kind, each with its own fixed prefix; other SuiteType
            // values append nothing.
            switch (hri.SuiteType)
            {
                case "写字楼":
                    points2 = "&xzlRent.yongTu={0}"
                  + "&xzlRent.danwei={1}"
                   + "&xzlRent.ruZhuTime={2}"
                   + "&xzlRent.shangQuan={3}"
                   + "&xzlRent.wuYe={4}"
                   + "&xzlRent.wuYeFei={5}"
                    + "&xzlRent.jianzhuArea={6}"
                   + "&xzlRent.zhanDiArea={7}"
                   + "&xzlRent.biaoZhunArea={8}";
                    points2 = string.Format(points2,
                        HttpUtility.UrlEncode("商住两用", Encoding.GetEncoding("utf-8")),
                        HttpUtility.UrlEncode("元/月", Encoding.GetEncoding("utf-8")),
                        HttpUtility.UrlEncode("随时入住", Encoding.GetEncoding("utf-8")),
                        "",
                        ""
                        , ""//物业费
                        , ""
                        , ""
                        , ""
                        );
                    break;
                case "厂房":
                case "仓库":
                    // Factory and warehouse rental fields: a fixed structure, SuiteType as the
                    // kind, peiDian "0" and the village name as the park.
                    points2 = "&cfRent.jieGou={0}"
                    + "&cfRent.leixing={1}"
                    + "&cfRent.peiDian={2}"
                    + "&cfRent.jianZhuArea={3}"
                    + "&cfRent.zhanDiArea={4}"
                    + "&cfRent.biaoZhunCengArea={6}"
                    + "&cfRent.biaoZhunCengGao={6}"
                    + "&cfRent.yuanQu={7}";
                    points2 = string.Format(points2,
                        HttpUtility.UrlEncode("砖混结构", Encoding.GetEncoding("utf-8")),
                        HttpUtility.UrlEncode(hri.SuiteType, Encoding.GetEncoding("utf-8")),
                        "0",
                        "",
                        "",
                        "",
                        "",
                        HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")));
                    break;
                case "商铺":
                case "店面":
                case "商场":
                case "土地":
                case "车位":
                    // Shop-like rental fields: the listing's orientation, "不限" for trade and kind,
                    // and the village name as the park.
                    points2 = "&spRent.chaoXiang={0}"
                        + "&spRent.hangye={1}"
                        + "&spRent.leixing={2}"
                        + "&spRent.jianKong={3}"
                        + "&spRent.yuanQu={4}";
                    points2 = string.Format(points2,
                        HttpUtility.UrlEncode(hri.Orientations, Encoding.GetEncoding("utf-8")),
                        HttpUtility.UrlEncode("不限", Encoding.GetEncoding("utf-8")),
                        HttpUtility.UrlEncode("不限", Encoding.GetEncoding("utf-8")),
                        "",
                        HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")));
                    break;
            }
            points += points2;
            return points;
        }
        #endregion
        #region 发布二手房和租房
        /// <summary>
        /// Residential sale publisher. Unlike the office variants, its failure string never carries
        /// the exception message.
        /// </summary>
        string PublishSaleHouse(HouseResInfo hri)
        {
            try
            {
                string picInfo = "";
                if (hri.HousePic.Count > 0)
                {
                    picInfo = UploadPic(hri);
                }
                string points=GetSaleHousePostString(hri);
                points += picInfo;
                string s = hh.PostDataToUrl(points,"http://"+m_siteproperties.CityStr+".yes515.com/member/brokermember/salepublic");
                if (!s.Contains("发布成功")) { return "发布失败"; }
                InsertPublishRecord(hri);
                return "发布成功";
            }
            catch
            {
                return "发布失败";
            }
        }
        /// <summary>
        /// Builds the residential sale body with the esf prefix and sortType esf, then appends one
        /// esf.peiTao field per equipment item.
        /// </summary>
        string GetSaleHousePostString(HouseResInfo hri)
        {
            string Peitao = GetPeitao(hri.HouseEquipment);
            string Area = hcm.GetValueByName("区域", hri.AreaAddress);
            string Road = hcm.GetValueByName("商圈", hri.RoadAddress);
            // Room type is also mapped through hcm here, which the office builders do not do.
            string SubSuiteType = hcm.GetValueByName("房屋类型", hri.SubSuiteType);
            string Decorate = hcm.GetValueByName("装修", hri.DecorateDegree);
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            int Price = Common.SetPrice(hri);
            string points = "sortType={0}"
                + "&esf.cityId={1}"
                + "&esf.zoneId={2}"
                + "&esf.streetId={3}"
                + "&esf.title={4}"
                + "&esf.albumname={5}"
                + "&esf.address={6}"
                + "&esf.maps={7}"
                + "&esf.houseType={8}"
                + "&esf.chaoxiang={9}"
                + "&esf.zhuangxiu={10}"
                + "&esf.suozaiFloor={11}"
                + "&esf.floor={12}"
                + "&esf.acreage={13}"
                + "&esf.myPrice={14}"
                + "&esf.shi={15}"
                + "&esf.ting={16}"
                + "&esf.chu={17}"
                + "&esf.wei={18}"
                + "&esf.yangtai={19}"
                + "&esf.buildAge={20}"
                + "&esf.chanquan={21}"
                + "&esf.nianxian={22}"
                + "&esf.wuye={23}"
                + "&esf.content={24}"
                + "&esf.linkman={25}"
                + "&esf.mobphone={26}"
                + "&esf.telephone={27}"
                + "&esf.ifIndexHide={28}"
                + "&esf.shareState={29}"
                + "&esf.ifGrounding={30}";
                // GetPeitao always emits the zufang prefix used by the rental form, so the sale
                // form renames it; for example, "&zufang.peiTao=x" becomes "&esf.peiTao=x".
                Peitao=Peitao.Replace("zufang", "esf");
                // Bedroom, living room and bathroom counts come from the listing. Kitchen and
                // balcony are fixed at 1, ownership is a fixed value, and ifGrounding is "1".
                points = string.Format(points,
                    "esf", m_siteproperties.CityID,
                     Area,
                     Road,
                     HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("utf-8")),
                    HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")),
                    HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("utf-8")),
                     "",
                    HttpUtility.UrlEncode(SubSuiteType, Encoding.GetEncoding("utf-8")),
                     HttpUtility.UrlEncode(hri.Orientations, Encoding.GetEncoding("utf-8")),
                     HttpUtility.UrlEncode(Decorate, Encoding.GetEncoding("utf-8")),
                     m_floorinfo.CurrentFloor,
                     m_floorinfo.TotalFloor,
                     hri.BuildingArea,
                      Price.ToString(),
                     hri.BedRoomNum,
                     hri.LivingRoomNum,
                     "1",
                     hri.BathRoomNum,
                     "1",
                     hri.BuildingTime,
                     HttpUtility.UrlEncode("私产平房", Encoding.GetEncoding("utf-8")),
                     "",
                     "",
                    HttpUtility.UrlEncode(hri.Memo, Encoding.GetEncoding("utf-8")),
                    HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("utf-8")),
                    hri.UserInfo.Phone,
                     "",
                     "1",
                     "0",
                     "1")+Peitao;
            return points;
        }

        /// <summary>
        /// Residential rental publisher, posting to the rent endpoint. It follows the same marker
        /// and record rules as PublishSaleHouse.
        /// </summary>
        string PublishRentHouse(HouseResInfo hri)
        {
            try
            {
                string picInfo = "";
                if (hri.HousePic.Count > 0)
                {
                    picInfo = UploadPic(hri);
                }
                string points = GetRentHousePostString(hri);
                points += picInfo;
                string s = hh.PostDataToUrl(points, "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/rentpublic");
                if (!s.Contains("发布成功")) { return "发布失败"; }
                InsertPublishRecord(hri);
                return "发布成功";
            }
            catch
            {
                return "发布失败";
            }

        }
        /// <summary>
        /// Builds the residential rental body with the zufang prefix and sortType zf. GetPeitao's
        /// output already carries this prefix, so it is appended unchanged.
        /// </summary>
        string GetRentHousePostString(HouseResInfo hri)
        {
            string Peitao = GetPeitao(hri.HouseEquipment);
            string Area = hcm.GetValueByName("区域", hri.AreaAddress);
            string Road = hcm.GetValueByName("商圈", hri.RoadAddress);
            string SubSuiteType = hcm.GetValueByName("房屋类型", hri.SubSuiteType);
            string Decorate = hcm.GetValueByName("装修", hri.DecorateDegree);
            m_floorinfo=Common.GetFloorInfo( hri.Floor);
            // Uses the same rental price derivation as the office rental builder.
            int Price = Common.SetRentPrice(hri.Price,hri.Units,hri.BuildingArea);
            string points = "sortType={0}"
                + "&zufang.cityId={1}"
                + "&zufang.zoneId={2}"
                + "&zufang.streetId={3}"
                + "&zufang.title={4}"
                + "&zufang.albumname={5}"
                + "&zufang.address={6}"
                + "&zufang.maps={7}"
                + "&zufang.lei={8}"
                + "&zufang.chaoXiang={9}"
                + "&zufang.zhuangXiu={10}"
                + "&zufang.suoZaiFloor={11}"
                + "&zufang.floor={12}"
                + "&zufang.shi={13}"
                + "&zufang.ting={14}"
                + "&zufang.chu={15}"
                + "&zufang.wei={16}"
                + "&zufang.yangTai={17}"
                + "&zufang.ya={18}"
                + "&zufang.fu={19}"
                + "&zufang.type={20}"
                + "&zufang.acreAge={21}"
                + "&zufang.price={22}"
                + "&zufang.age={23}"
                + "&zufang.ruZhuTime={24}"
                + "&zufang.zhuQi={25}" 
                + "&zufang.content={26}"
                + "&zufang.linkMan={27}"
                + "&zufang.mobphone={28}"
                + "&zufang.shareState={29}"
                + "&zufang.ifGrounding={30}"
                + "&Submit={31}";
            // Kitchen and balcony are fixed at 1, deposit and payment at 1 and 3, with immediate
            // move-in, a one-year lease and shareState 0.
            points = string.Format(points,
                "zf", m_siteproperties.CityID,
                 Area,
                 Road,
                 HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("utf-8")),
                 "",
                HttpUtility.UrlEncode(SubSuiteType, Encoding.GetEncoding("utf-8")),
                 HttpUtility.UrlEncode(hri.Orientations, Encoding.GetEncoding("utf-8")),
                 HttpUtility.UrlEncode(Decorate, Encoding.GetEncoding("utf-8")),
                 m_floorinfo.CurrentFloor,
                 m_floorinfo.TotalFloor,
                 hri.BedRoomNum,
                 hri.LivingRoomNum,
                 "1",
                 hri.BathRoomNum,
                 "1",
                 "1",
                 "3",
                 HttpUtility.UrlEncode("整租", Encoding.GetEncoding("utf-8")),
                 hri.BuildingArea,
                 Price.ToString(),
                 hri.BuildingTime,
                 HttpUtility.UrlEncode("随时", Encoding.GetEncoding("utf-8")),
                 HttpUtility.UrlEncode("一年", Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.Memo, Encoding.GetEncoding("utf-8")),
                HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("utf-8")),
                hri.UserInfo.Phone,
                 "0",
                 "1",
                 HttpUtility.UrlEncode("发布",Encoding.GetEncoding("utf-8"))
                 )+Peitao;
            return points;
        }

        /// <summary>
        /// Turns an '&amp;'-separated equipment list into repeated zufang.peiTao fields, each value
        /// URL-encoded as UTF-8; for example, "A&amp;B" gives
        /// "&amp;zufang.peiTao=A&amp;zufang.peiTao=B".
        /// </summary>
        string GetPeitao(string Peitao)
        {
            // An empty list still yields one empty field. A null list throws, which the publishers
            // catch and report as a failure.
            string[] equipments = Peitao.Split('&');
            string p = "";
            for (int i = 0; i < equipments.Length; i++)
            {
                p += "&zufang.peiTao=" + HttpUtility.UrlEncode(equipments[i], Encoding.GetEncoding("utf-8"));
            }
            return p;
        }
        #endregion
        /// <summary>
        /// Uploads each listing picture found on disk and returns the picnum, imgs and zhutu form
        /// fields to append to the publish body.
        /// </summary>
        string UploadPic(HouseResInfo hri)
        {
            // Picture paths in the listing are taken as relative to the executable's folder.
            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // picnum counts every picture in the listing, including ones skipped below because the
            // file is missing or the response cannot be used.
            string picInfo = "&picnum=" + hri.HousePic.Count + "&";
            List<string> picUrl = new List<string>();
            for (int i = 0; i < hri.HousePic.Count; i++)
            {
                HouseResPic hrp = hri.HousePic[i];
                string f = Path.Combine(exeDir, hrp.PicUrl);
                // A missing file is skipped without an error, and the loop moves on to the next
                // picture.
                if (!File.Exists(f))
                {
                    continue;
                }
                // Form fields sent alongside the file; the file itself goes in the multipart part
                // named myfile.
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("Filename", f);
                nvc.Add("folder", "/member/brokermember/");
                nvc.Add("fileext", "*.jpeg;*.gif;*.bmp;*.png;*.jpg");
                nvc.Add("Upload", "Submit Query");
                if (File.Exists(f))
                {
                    // Passes hh's cookie container, so the upload carries the same cookies as the
                    // posts made through hh.
                    string s = Upload.PostFile(new Uri("http://" + m_siteproperties.CityStr + ".yes515.com/duoupimg.html"), nvc, f, "application/octet-stream","myfile", hh.HttpCookieContainer, null,Encoding.GetEncoding("utf-8"));
                    // The stored path is the response text before its first comma. A response with
                    // no comma drops that picture.
                    if (s.Contains(",")) picUrl.Add(s.Substring(0, s.IndexOf(',')));
                }
            }
            string imgs = "";
            for (int i = 0; i < picUrl.Count; i++)
            {
                // For example, two uploads a and b give imgs "0:a,1:b," including the trailing
                // comma.
                imgs += i + ":" + picUrl[i] + ",";
            }
            // The first uploaded picture becomes zhutu; when nothing was uploaded, zhutu is empty.
            picInfo += "&imgs=" + imgs + "&zhutu=" + (picUrl.Count > 0 ? picUrl[0] : "");
            return picInfo;
        }
        
        #region 刷新
        /// <summary>
        /// Requests every page of the rental management list and then of the sale list. The page
        /// responses are not read, so "刷新成功" is returned whenever login succeeds.
        /// </summary>
        public string RefreshHouseRes(string userName, string passWord,IHouseResEvent events)
        {
            // On failure the login message is returned as-is, without the prefix PublishHouseRes
            // adds.
            string loginResult = VerifyLogin(userName,passWord,null);
            if (!loginResult.Equals("成功")) { return loginResult; }
            // The rental list is paged with rsType=1 and the sale list with rsType=2; page numbers
            // start at 1.
            int pageCount = GetPages("http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/managerent");
            for (int i = 1; i <= pageCount; i++)
            {
                string Url = "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/managerent?rsType=1&sortType=&apt=1&ifGrounding=&currentPage=" + i.ToString();
                hh.GetDataFromUrl(Url);
            }
            pageCount = GetPages("http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/mamagersale");
            for (int i = 1; i <= pageCount; i++)
            {
                string Url = "http://" + m_siteproperties.CityStr + ".yes515.com/member/brokermember/mamagersale?rsType=2&sortType=&apt=1&ifGrounding=&currentPage=" + i.ToString();
                hh.GetDataFromUrl(Url);
            }
            return "刷新成功";
        }
        /// <summary>
        /// Takes the number of occurrences of class="number in the fetched page as the page count;
        /// for example, a pager with three numbered links gives 3.
        /// </summary>
        int GetPages(string Url)
        {
            string s = hh.GetDataFromUrl(Url);
            string checkString = "class=\"number";
            int pageCount = 0;
            for (int i = 0; i < s.Length - checkString.Length; i++)
            {
                if (s.Substring(i, checkString.Length) == checkString)
                {
                    pageCount++;
                }
            }
            // A page with no such marker counts as one page, so the first page is still requested.
            return pageCount == 0 ? 1 : pageCount;
        }
        #endregion
        #region 登录
        /// <summary>
        /// Posts the credentials to the login page and returns "成功" or a fixed error text. Callers
        /// compare against "成功" exactly.
        /// </summary>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            string loginPostString = "cosup=true&userName={0}&userPass={1}";
            // Credentials are encoded as GB2312, while every form body elsewhere uses UTF-8.
            loginPostString = string.Format(loginPostString, HttpUtility.UrlEncode(userName, Encoding.GetEncoding("gb2312")), HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("gb2312")));
            string s= hh.PostDataToUrl(loginPostString, "http://"+m_siteproperties.CityStr+".yes515.com/login.html");
            // Success is judged only by the response containing the redirect text
            // "URL=/member.html".
            if (s.Contains("URL=/member.html")) { return "成功"; }
            else { return "用户名密码有误"; }
        }
        #endregion
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returns a fixed message without contacting the site.
        /// </summary>
        public string DeleteHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList)
        {
            return "YES515无法删除";
        }
        /// <summary>
        /// 打开管理界面
        /// </summary>
        /// <param name="web">WebBrowser</param>
        /// <param name="userName">要登录的用户名</param>
        /// <param name="passWord">要登录的密码</param>
        /// <returns>是否成功登录管理界面</returns>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                // After login, each cookie from hh's container is handed to
                // Common.InternetSetCookie for the site root before navigating, so that the
                // browser control's request can carry them.
                string s = VerifyLogin(userName, passWord, null);
                if (s.Equals("成功"))
                {
                    System.Net.CookieCollection cc = Common.GetAllCookies(hh.HttpCookieContainer);
                    foreach (System.Net.Cookie cookie in cc)
                    {
                        Common.InternetSetCookie("http://yes515.com", cookie.Name, cookie.Value);
                    }
                    web.Navigate("http://yes515.com/member.html");
                    return "成功";
                }
                else { return "登录失败"; }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the browser control, comes back as a failure
                // string carrying its message.
                return "失败," + ex.Message;
            }
        }
        /// <summary>
        /// Fills the site's web publish form in a WebBrowser with the values the HTTP publishers
        /// would post. It does not submit the form or upload pictures, and it always returns an
        /// empty string.
        /// </summary>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            string Url="";
            string Points="";
            // Loaded here because the builders need hcm, and this path does not go through
            // PublishHouseRes.
            hcm= new HouseConfigManage(System.IO.Path.Combine(Common.ConfigDir, "YES515_Config.xml"));
            if (HouseRes.PublishType.Equals("出售"))
            {
                switch (HouseRes.SuiteType)
                {
                    case "住宅":
                    case "别墅":
                    case "其他":
                    case "楼中楼":
                        Url = "http://yes515.com/member/brokermember/fabuesf?sortType=esf";
                        Points=GetSaleHousePostString(HouseRes);
                        break;
                    case "写字楼":
                        Url = "http://yes515.com/member/brokermember/fabuesf?sortType=xzl";
                        Points=GetSaleXzlHousePostString(HouseRes,"xzlSale","xzl");
                        break;
                    case "厂房":
                    case "仓库":
                        Url = "http://yes515.com/member/brokermember/fabuesf?sortType=cf";
                        Points = GetSaleXzlHousePostString(HouseRes, "cfSale","cf");
                        break;
                    case "商铺":
                    case "店面":
                    case "商场":
                    case "土地":
                    case "车位":
                        Url = "http://yes515.com/member/brokermember/fabuesf?sortType=sp";
                        Points=GetSaleXzlHousePostString(HouseRes,"spSale","sp");
                        break;
                }
            }
            else
            {
                switch (HouseRes.SuiteType)
                {
                    case "住宅":
                    case "别墅":
                    case "其他":
                    case "楼中楼":
                        Url = "http://yes515.com/member/brokermember/zfrent?sortType=zf";
                        Points=GetRentHousePostString(HouseRes);
                        break;
                    case "写字楼":
                        Url = "http://yes515.com/member/brokermember/zfrent?sortType=xzl";
                        Points=GetRentXzlPostString(HouseRes,"xzlRent","xzl");
                        break;
                    case "厂房":
                    case "仓库":
                        Url = "http://yes515.com/member/brokermember/zfrent?sortType=cf";
                        Points=GetRentXzlPostString(HouseRes,"cfRent","cf");
                        break;
                    case "商铺":
                    case "店面":
                    case "商场":
                    case "土地":
                    case "车位":
                        Url = "http://yes515.com/member/brokermember/zfrent?sortType=sp";
                        Points=GetRentXzlPostString(HouseRes,"spRent","sp");
                        break;
                }
            }
            // The form address picks the form by sortType and, unlike the post endpoints, carries
            // no city subdomain.
            web.Navigate(Url);
            // Pumps the message loop until the page finishes loading, because the form elements
            // only exist in the loaded document. The caller is blocked for as long as loading
            // takes.
            while (web.ReadyState != WebBrowserReadyState.Complete) { Application.DoEvents(); }
            // Each name=value pair of the body is written into the element whose id equals the
            // field name; for example, "zufang.ya=1" sets the value "1" on the element with id
            // "zufang.ya".
            string[] pointSection = Points.Split('&');
            for (int i = 0; i < pointSection.Length; i++)
            {
                string secion = pointSection[i];
                // Empty sections come from a leading or doubled '&' in the body.
                if (secion == "")
                {
                    continue;
                }
                int index = secion.IndexOf("=");
                string name = secion.Substring(0, index);
                // A pair that starts with '=' has no name to look up, so it is skipped.
                if (name == "")
                {
                    continue;
                }
                // The value is everything after the first '=', decoded as UTF-8 to reverse the
                // builders' encoding.
                string value = secion.Substring(index + 1, secion.Length - index - 1);
                value = HttpUtility.UrlDecode(value, Encoding.GetEncoding("utf-8"));
                // Fields with no matching id are ignored. Repeated names, such as the peiTao
                // fields, each overwrite the same element, so the last one wins.
                HtmlElement he=web.Document.GetElementById(name);
                if (he != null)
                he.SetAttribute("value", value);
            }
            return "";
        }
        #endregion
    }
}
