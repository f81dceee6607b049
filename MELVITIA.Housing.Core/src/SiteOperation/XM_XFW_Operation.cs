/*
 * Publishes, refreshes and hand-fills listings on a second site through one HttpHelper, whose
 * cookies hold the session that VerifyLogin creates. PublishHouseRes logs in, loads XFW_Config.xml
 * into hcm and hands each listing to PublishSoldHouseRes. That method posts the form built by
 * GetPostString, which fetches the save page and translates fields through hcm.GetValueByName and
 * the facility word lists. hcm is assigned only in PublishHouseRes and FinePublish, so
 * GetPostString, GetBody and GetNear depend on one of them having run first. m_events is stored by
 * PublishHouseRes and read by PublishSoldHouseRes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Web;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.HM.Contract.Publish;
using System.Windows.Forms;
using MELVITIA.Housing.Core.Methods;
namespace MELVITIA.Housing.Core.SiteOperation
{
    public partial class XM_XFW_Operation : IHouseOperation
    {
        /// <summary>
        /// Only VerifyLogin builds its URL from this; other URLs are written out in full.
        /// </summary>
        private string m_Url = "http://www.596.com/";
        private string SiteID = "XM_XFW";
        /// <summary>
        /// Set by PublishHouseRes so that PublishSoldHouseRes can report each result; it may be
        /// null.
        /// </summary>
        private IHouseResEvent m_events;
        private HttpHelper hh = new HttpHelper();
        /// <summary>
        /// Mapping table from the program's wording to the site's codes; it stays null until
        /// PublishHouseRes or FinePublish loads it.
        /// </summary>
        HouseConfigManage hcm;
        /// <summary>
        /// Words that GetBody looks for in the facility texts; each one found is mapped through the
        /// "设施" type.
        /// </summary>
        private List<string> Body = new List<string> { "水", "电", "煤气", "家具", "电话", "电视", "热水器", "洗衣机", "冰箱", "空调", "宽带网" };
        /// <summary>
        /// Words that GetNear looks for in the surroundings text; each one found is also mapped
        /// through "设施".
        /// </summary>
        private List<string> HouseNear = new List<string> { "学校", "医院", "邮局", "商场", "银行", "看湖", "看山", "看海" };
        /// <summary>
        /// Uses a fresh HttpHelper, so the page is read without the session. The phone in the
        /// styled strong tag is passed to Common.IsAgencyPhone.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            string LastResult = new HttpHelper().GetDataFromUrl(Url);
            string strPhone = Common.GetHtmlString(LastResult, "<STRONG STYLE=\"font-size:15px; font-weight:bold;\">", "<");
            return Common.IsAgencyPhone(strPhone);
        }
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            string Info = "";
            try
            {
                m_events = events;
                // A failed login returns VerifyLogin's text unchanged, which can be the site's
                // alert message ending in "#".
                string VerifyResult = VerifyLogin(userName, passWord, events);
                if (!VerifyResult.Equals("成功"))
                {
                    return VerifyResult;
                }
                // Reloaded on every call, before any listing is built.
                hcm = new HouseConfigManage(System.IO.Path.Combine(Common.ConfigDir, "XFW_Config.xml"));
                string PublishSoldUrl = "http://www.596.com/HouseInfo_Save.asp";
                foreach (HouseResInfo hri in houseResList)
                {
                    // "394" marks a sale and "395" every other type; both go to the same save URL.
                    if(hri.PublishType.Equals("出售"))
                    {
                        Info += hri.Title + "，发布结果：【" + PublishSoldHouseRes(PublishSoldUrl, hri, "394") + "】&\r\n";
                    }
                    else
                    {
                        Info += hri.Title + "，发布结果：【" + PublishSoldHouseRes(PublishSoldUrl, hri, "395") + "】&\r\n";
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the results collected so far are returned with the message
                // appended.
                return Info + "失败"+ex.Message;
            }
            return Info;
        }
        public string RefreshHouseRes(string userName, string passWord,IHouseResEvent events)
        {
            try
            {
                string VerifyResult = VerifyLogin(userName, passWord, events);
                if (!VerifyResult.Equals("成功"))
                {
                    return "登录失败";
                }
                //一键更新
                string refreshResult = hh.GetDataFromUrl("http://www.596.com/houseinfo_save.asp?Actions=AllUpdate");
                // The site's rate-limit reply is turned into a message about the 20-minute minimum
                // interval.
                if (refreshResult.Contains("20分钟内只可使用一次一键更新"))
                {
                    return "失败，更新太频繁了。请重新设置更新间隔时间,最少间隔时间为20分钟";
                }
                // Any other response counts as success.
                return "成功";
            }
            catch (Exception Ex)
            {
                return "失败" + Ex.Message;
            }
        }

        public string VerifyLogin(string userName, string passWord,IHouseResEvent events)
        {
            string VerityUrl = m_Url + "LoginOptions.asp";
            // Only the user name and password are encoded with gb2312; the rest of the string is
            // sent as written.
            string postStr = "Actions=ChickUser&IsVerifyCode=1&UserName=" + System.Web.HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("gb2312")) + "&PassWord1=" + System.Web.HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("gb2312")) + "&Submit=提交";
            string LastResult=hh.PostDataToUrl(postStr, VerityUrl);
            // Success is recognised only by this text appearing in the response.
            if (LastResult.Contains("星期一"))
            {
                return "成功";
            }
            else if (LastResult.Contains("alert('"))
            {
                 // Returns the alert text with the prefix removed and "#" appended; because this
                 // is not "成功", callers treat it as a failure.
                 return Common.GetHtmlString(LastResult, "alert('", "'").Replace("系统提示： ●","") + "#";
            }
            return "失败";
        }
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "未实现该接口";
        }
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            return "厦房网无法删除";
        }

        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            return "厦房网无法采集";
        }

       
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string VerifyResult = VerifyLogin(userName, passWord, null);
                if (VerifyResult == "成功")
                {
                    // Copies the session cookies into the system cookie store so the embedded
                    // browser opens the member page logged in.
                    CookieCollection cookies = Common.GetAllCookies(hh.HttpCookieContainer);
                    foreach (Cookie c in cookies)
                    {
                        Common.InternetSetCookie("http://www.596.com/", c.Name, c.Value);
                    }
                    web.Navigate("http://www.596.com/Member.asp");
                    return "成功";
                }
                else
                {
                    return "登录失败";
                }
            }
            catch (Exception ex)
            {
                // Any exception is returned as text instead of being thrown.
                return "失败：" + ex.Message;
            }
        }
       
        public string FinePublish(WebBrowser web, string UserName, string Phone,HouseResInfo HouseRes)
        {
            // Loaded here as well, because GetPostString reads hcm.
            hcm = new HouseConfigManage(System.IO.Path.Combine(Common.ConfigDir,"XFW_Config.xml"));
            string Url = "http://www.596.com/Member_sellHouseInfo.asp#Menu=ChildMenu2";
            //出售394，出租395
            string postStr;
            string I_InfoType="394";
            if (HouseRes.PublishType != "出售")
            {
                I_InfoType = "395";
                Url = "http://www.596.com/Member_RentalHouseInfo.asp#Menu=ChildMenu3";
            }
            // GetPostString first does a GET on the save page through hh, before the browser
            // navigates.
            postStr = GetPostString("http://www.596.com/HouseInfo_Save.asp", HouseRes, I_InfoType);
            web.Navigate(Url);
            while (web.ReadyState != WebBrowserReadyState.Complete) //浏览器未加载完毕
                Application.DoEvents(); //线程获取控制权
                string[] pairs;
				pairs=postStr.Split('&');
                foreach(string pair in pairs)
                {
                    if (pair == "")
                    {
                        continue;
                    }
                    // Each pair is split at its first '='. The decoded value fills the element
                    // whose id equals the name, if there is one.
                    int index = pair.IndexOf("=");
                    string name = pair.Substring(0, index);
                    if (name == "")
                    {
                        continue;
                    }
                    string value = pair.Substring(index + 1, pair.Length - index - 1);
                    value = System.Web.HttpUtility.UrlDecode(value,Encoding.GetEncoding("gb2312"));
                    HtmlElement h = web.Document.GetElementById(name);
                    if (h != null) h.SetAttribute("value", value);
                }
                // Second pass for check boxes and radios: each input's name and value are rebuilt
                // as "&name=value&", and the input is checked only in the six listed groups. For
                // example, an I_HouseNear input with value V is checked only when
                // "&I_HouseNear=V&" appears in postStr.
                HtmlElementCollection hec = web.Document.GetElementsByTagName("input");
                foreach(HtmlElement h in hec)
                {
                    string html = h.OuterHtml;
                    string name = Common.GetHtmlString(html, "name=\"", "\"");
                    // Falls back to an unquoted attribute, read up to the next space.
                    if (name == "") name = Common.GetHtmlString(html, "name=", " ");
                    string field = Common.GetHtmlString(html, "value=\"", "\"");
                    if (field == "") field = Common.GetHtmlString(html, "value=", " ");
                    //只勾选提交串中名称和值都相同的项
                    field = "&" + name + "=" + field + "&";
                    if (name == "")
                    {
                        continue;
                    }
                    else if (name == "I_HouseBody" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else if (name == "I_HouseNear" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else if (name == "I_HouseNew" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else if (name == "I_HouseJG" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else if (name == "I_CQXZ" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else if (name == "I_HouseUse" && postStr.Contains(field))
                    {
                        h.SetAttribute("checked", "true");
                    }
                    else
                    {
                        continue;
                    }
                }
                // The memo is written as HTML into the first inner frame of the frame titled
                // "FCKeditor", and the search stops there.
                foreach (HtmlWindow w in web.Document.Window.Frames)
                {
                    if (w.Document.Title == "FCKeditor")
                    {
                        if (w.Frames.Count > 0)
                        {
                            w.Frames[0].Document.Body.InnerHtml = HouseRes.Memo;
                            break;
                        }
                    }
                }
                // Returns "成功" once the form is filled; nothing is submitted.
                return "成功";
        }
        /// <summary>
        /// For the surroundings text "学校，医院" this returns
        /// "I_HouseNear=&lt;code&gt;&amp;I_HouseNear=&lt;code&gt;&amp;". The trailing '&amp;' lets
        /// the result be appended straight to the post string.
        /// </summary>
        private string GetNear(string Near)
        {
            string tempStr = "";
            for (int i = 0; i < HouseNear.Count; i++)
            {
                if (Near.Contains(HouseNear[i]))
                {
                    tempStr += "I_HouseNear="+hcm.GetValueByName("设施", HouseNear[i]) + "&";
                }
            }
            return tempStr;
        }
        /// <summary>
        /// Called once for each of two texts, so a word found in both adds its pair twice.
        /// </summary>
        private string GetBody(string Infrastructure)
        {
            string tempStr = "";
            for (int i = 0; i < Body.Count; i++)
            {
                if (Infrastructure.Contains(Body[i]))
                {
                    tempStr += "I_HouseBody=" + hcm.GetValueByName("设施", Body[i]) + "&";
                }
            }
            return tempStr;
        }
        /// <summary>
        /// The PublishType argument is the site's info type code. The result is "发布成功",
        /// "发布失败，发贴数已满" or "发布失败", and it is reported to m_events for every listing.
        /// </summary>
        private string PublishSoldHouseRes(string PublishSoldUrl,HouseResInfo hri,string PublishType)
        {
            string PublishResult = "发布失败";
            string postStr = GetPostString(PublishSoldUrl, hri,PublishType);
            string LastResult=hh.PostDataToUrl(postStr, PublishSoldUrl);
            if (LastResult.Contains("添加成功"))
            {
                PublishResult = "发布成功";
            }
            else if (LastResult.Contains("您今天的发贴数已满"))
            {
                PublishResult = "发布失败，发贴数已满";
            }
            if (m_events != null)
            {
                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = PublishResult;
                psi.PublishedUrl = "http://www.596.com/Member.asp?ID=EditHouseInfo";
                psi.SiteId = SiteID;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
            return PublishResult;
        }
        private string GetPostString(string PublishSoldUrl, HouseResInfo hri, string PublishType)
        {
            // The value of the first input110 field on the save page is read here; it is later
            // passed as format argument {6}, the I_InfoID slot.
            string Response = hh.GetDataFromUrl(PublishSoldUrl);
            string I_LinkTel = Common.GetHtmlString(Response, "class=\"input110\" value=\"", "\"");
            //区域
            string AreaAddress = hcm.GetValueByName("区域", hri.AreaAddress);
            //规格
            string Units = hcm.GetValueByName("价格", hri.Units);
            //楼层
            string Floor1 = hri.Floor.Substring(0, hri.Floor.IndexOf("&"));
            string Floor2 = hri.Floor.Substring(hri.Floor.IndexOf("&")+1, hri.Floor.Length-hri.Floor.IndexOf("&")-1);
            //房型
            string HouseType = "00";
            if (Int32.Parse(hri.BedRoomNum) > Int32.Parse(hri.LivingRoomNum))
            {
                if (Int32.Parse(hri.BedRoomNum) < 6)
                {
                    HouseType = hri.BedRoomNum + hri.LivingRoomNum;
                }
            }
            else
            {
                if (Int32.Parse(hri.BedRoomNum) == 1)
                {
                    HouseType = hri.BedRoomNum + hri.LivingRoomNum;
                }
            }
            HouseType = hcm.GetValueByName("房型", HouseType);
            //朝向
            string Orientations = hcm.GetValueByName("朝向", hri.Orientations);
            //时键
            int effectiveDays = Int32.Parse(hri.EffectiveDay);
            string I_Valid = "30";
            if (effectiveDays <= 3)
            {
                I_Valid = "3";
            }
            else if (effectiveDays <= 7 && effectiveDays > 3)
            {
                I_Valid = "7";
            }
            else if (effectiveDays <= 10 && effectiveDays > 7)
            {
                I_Valid = "10";
            }
            else if (effectiveDays <= 20 && effectiveDays > 10)
            {
                I_Valid = "20";
            }
            else if (effectiveDays > 20)
            {
                I_Valid = "30";
            }
            //住宅类型
            string SuiteType = hcm.GetValueByName("房屋类型", hri.SuiteType);
            //产权性质
            string Property = hcm.GetValueByName("产权性质", hri.Property);
            //结构
            string Structure = hcm.GetValueByName("结构", hri.BuildingStructure);
            //装修情况
            string Renovation = hcm.GetValueByName("装修", hri.DecorateDegree);
            //状态
            string I_HouseNow = "428";
            string I_NowRental = "2261";
            if (PublishType.Equals("395"))
            {
                I_NowRental = "2260";
                I_HouseNow = "442";
            }
            //房源特色
            string tempBody = GetBody(hri.Infrastructure);
            //配套设施
            tempBody += GetBody(hri.HouseEquipment);
            //临近设施
            string HouseNear = GetNear(hri.SurroundingEquipment);
            // A blank BuildingTime gives "0"; otherwise the age is the current year minus the
            // build year.
            string yearTemp = String.IsNullOrEmpty(hri.BuildingTime.Trim()) ? "0" : (DateTime.Now.Year - int.Parse(hri.BuildingTime)).ToString();
            // The template has placeholders {0} to {55}. The facility pairs from GetBody and
            // GetNear are appended after I_Content, each ending in '&'.
            string postStr = "I_UserType={0}&Actions={1}&I_ID={2}&Back={3}&I_InfoType={4}&I_InfoSubType={5}&"
             + "I_InfoID={6}&I_Title={7}&I_AreaType={8}&I_HouseName={9}&I_HouseName_bak={10}&"
             + "ctl00_ContentMain_txtZoneID={11}&I_Developer={12}&I_WY={13}&I_Address={14}&I_UseYear={15}&"
             + "I_HouseMJ={16}&I_HouseMJ_float_a={17}&I_HouseMJ_float_b={18}&I_HouseUnit_Price={19}&I_HouseUnit_Price_float_a={20}&I_HouseUnit_Price_float_b={21}&I_HouseUnit={22}&I_Housefloor_a={23}&"
             + "I_Housefloor_b={24}&I_Housefloor_float_a={25}&I_Housefloor_float_b={26}&I_HouseSort={27}&"
             + "I_HouseDirection={28}&I_Valid={29}&"
             + "I_PayType={30}&I_HouseUse={31}&I_CQXZ={32}&I_HouseJG={33}&I_HouseNew={34}&"
             + "I_HouseNow={35}&I_NowRental={36}&IsTax={37}&I_WelComeZJ={38}&I_WelComeTJ={39}&"
             + "I_ZDR={40}&I_ZD={41}&map_radio={42}&x={43}&y={44}&z={45}&pos.x={46}&pos.y={47}&"
             + "pos.z={48}&I_Contact={49}&I_ContactTel={50}&I_Email={51}&VideoFile={52}&VideoFile_Width={53}"
             + "&VideoFile_Height={54}&"
             + "I_Content={55}&" + tempBody + HouseNear;
            // Arguments fill the placeholders by position only, so each value lands in the slot of
            // its index, not of its variable name; I_HouseNow's value fills {5} (I_InfoSubType),
            // and I_NowRental's fills {35}. Any change has to keep the argument order in step with
            // the template.
            string HttpPostStr = String.Format(postStr, "73", "AddNew", "", "", PublishType, I_HouseNow
                , I_LinkTel, HttpUtility.UrlEncode
                (hri.Title, Encoding.GetEncoding("gb2312"))
                , AreaAddress, HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("gb2312")),
                "0", HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("gb2312")), "", "",
                HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("gb2312")), 
                yearTemp, hri.BuildingArea, "0", "0", hri.Price, "0", "0",
                 Units, Floor1, Floor2, "0", "0", HouseType, Orientations, I_Valid, "", SuiteType,
                 Property, Structure, Renovation, I_NowRental, "", "0", "0", "0", "0", "", "1", "", "",
            "", "", "", "", HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("gb2312")),
                hri.UserInfo.Phone, "", "", "0", "0", HttpUtility.UrlEncode(hri.Memo, Encoding.GetEncoding("gb2312")));
            return HttpPostStr;
        }
    
    }
}
