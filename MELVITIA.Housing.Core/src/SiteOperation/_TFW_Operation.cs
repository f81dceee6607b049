/*
 * Publishes, refreshes and deletes house listings for sale or rent on an agent web site by posting
 * form-encoded requests through one shared HttpHelper instance, and can also fill the site's add
 * form inside a WinForms WebBrowser. Every public operation first calls VerifyLogin on that same
 * helper instance, and then sends requests through it. PublishHouseRes loads the field-mapping
 * config into hcm, then runs Publish once per listing. Publish builds the form body, posts it,
 * reads the new house id from the reply, saves the listing again, uploads pictures, and reports
 * the outcome through InsertResult to the IHouseResEvent supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Data;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Methods;
using System.Web;
using System.Collections.Specialized;
using System.Windows.Forms;

using MELVITIA.Housing.Core.PropertiesClass;
using MELVITIA.Housing.Core.Interface;




namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// One instance holds per-session state (hcm, m_events, isEdit and the helper), so a single
    /// object should not run two operations at the same time.
    /// </summary>
    public class _TFW_Operation:IHouseOperation
    {
        /// <summary>
        /// Static, so it is loaded on the first construction and then shared by every instance for
        /// the rest of the process.
        /// </summary>
        private static SiteProperties m_siteProperties;
        /// <summary>
        /// Set by PublishHouseRes and by the two form-filling methods; Publish reads it without
        /// reloading it, so it must be loaded before Publish runs.
        /// </summary>
        private HouseConfigManage hcm;
        /// <summary>
        /// Stays null until PublishHouseRes stores the caller's handler; while it is null,
        /// InsertResult reports nothing.
        /// </summary>
        private IHouseResEvent m_events = null;

        public _TFW_Operation()
        {
            // Field initializers run before the constructor body, so SITE_ID already holds "TFW"
            // when it is used here.
            if (m_siteProperties == null)
                m_siteProperties = Common.GetSiteProperties(SITE_ID);
        }

        private string SITE_ID = "TFW";
        /// <summary>
        /// Posts one listing and returns a one-line result text, which PublishHouseRes appends to
        /// the batch result. The userName and passWord parameters are not read here, because the
        /// login has already been done on hh.
        /// </summary>
        private string Publish(string userName, string passWord, HouseResInfo houseRes)
        {
            // The add page is fetched only to scrape the hidden cityId value that the form body
            // needs.
            string addPage = hh.GetDataFromUrl("http://agent.taofang.com/resale/add");
            string cityId = Common.GetHtmlString(addPage, @"id=""cityId"" name=""cityId"" value=""", "\"");
            // Sale listings ("出售") pass through Common.SetPrice with units and area; any other
            // type sends the raw price.
            string price = houseRes.Price;
            if (houseRes.PublishType == "出售")
            {
                price = Common.SetPrice(houseRes.Price, houseRes.Units, houseRes.BuildingArea).ToString();
            }
            // For example, Floor "5&20" gives floor "5" and totalfloor "20" (see GetFloor).
            string floor, totalfloor;
            GetFloor(houseRes, out floor, out totalfloor);
            // Each lookup maps the listing's text to the site's option code. When no mapping is
            // found, the lookup returns an empty string and a fixed fallback code is used instead,
            // as it is for build year, district and road below.
            string houseType = hcm.GetValueByName("房屋类型", houseRes.SuiteType);
            houseType = (houseType == "") ? "1" : houseType;
            string completion = houseRes.BuildingTime;
            completion = (completion.Length < 4) ? "2000" : completion;
            string decoration = hcm.GetValueByName("装修", houseRes.DecorateDegree);
            decoration = (decoration == "") ? "1" : decoration;
            string faceto = hcm.GetValueByName("朝向", houseRes.Orientations);
            faceto = (faceto == "") ? "1" : faceto;

            string estateAddr = HttpUtility.UrlEncode(houseRes.DetialAddress, Encoding.GetEncoding("utf-8"));
            string distid = hcm.GetValueByName("区域", houseRes.AreaAddress);
            distid = distid == "" ? "1949" : distid;
            string blockid = hcm.GetValueByName("路段", houseRes.RoadAddress);
            blockid = blockid == "" ?  "20148":blockid;
            // Takes the first six characters of the title, or the whole title when it has six or
            // fewer characters.
            string labelWords = houseRes.Title.Length > 6 ? houseRes.Title.Substring(0, 6) : houseRes.Title.Substring(0, houseRes.Title.Length);
            string description = houseRes.Memo;
            while (description.Length > 0 && description.Length < 50) description += description;
            // The body starts with actionType=1 and empty houseStatus fields; the edit and save
            // steps below change it by string Replace, so those exact substrings must stay in this
            // template.
            string customData = "cityId=" + cityId + "&photoid=&photobrowse=&phototiny=&photoStatus=&houseStatus=&oldHouseStatus=&auditStatus=&waitDoNum=1&photoCount=&layoutCount=&innerCount=&communityCount=&canBeRecommend=&avePrice=0&recordCode=&type=" + houseType +
                "&estatename=" + HttpUtility.UrlEncode(houseRes.VillageName, Encoding.GetEncoding("utf-8")) +
                "&distid=" + distid + "&blockid=" + blockid + "&estateAddr=" + estateAddr + "&areaValue=" + houseRes.BuildingArea +
                "&priceValue=" + price + "&pright=1&floorValue=" + floor + "&totalfloorValue=" + totalfloor + "&bedsValue=" + houseRes.BedRoomNum +
                "&livingsValue=" + houseRes.LivingRoomNum + "&bathsValue=" + houseRes.BathRoomNum + "&completionValue=" + completion + "&decoration=" + decoration +
                "&faceto=" + faceto + "&rented=1&facilitys=0&facilitys=3&facilitys=2&estatefacility=" + HttpUtility.UrlEncode(houseRes.SurroundingEquipment.Replace("&", "，"), Encoding.GetEncoding("utf-8")) + "&estatetraffic=&title=" +
                HttpUtility.UrlEncode(houseRes.Title, Encoding.GetEncoding("utf-8")) + "&description=" + HttpUtility.UrlEncode(description, Encoding.GetEncoding("utf-8")) +
                "&vcrUrl=&labelWords=" + HttpUtility.UrlEncode(labelWords, Encoding.GetEncoding("utf-8")) + "&labelWords=&labelWords=&labelWords=&labelWords=&actionType=1&extinfotext=" + HttpUtility.UrlEncode(houseRes.Memo, Encoding.GetEncoding("utf-8")) +
                "&extinfo=" + HttpUtility.UrlEncode(houseRes.Memo, Encoding.GetEncoding("utf-8")) + "&descriptiontext=" + HttpUtility.UrlEncode(houseRes.Memo, Encoding.GetEncoding("utf-8"));
            string addurl="http://agent.taofang.com/resale/add";
            string photoBrowser = "http://agent.taofang.com/resale/photo/";
            string editUrl = "http://agent.taofang.com/resale/edit/";
            // Rent listings ("出租") add deposit, pay type and equipment fields, and switch all
            // three URLs to the rent paths.
            if (houseRes.PublishType == "出租")
            {
                customData = customData + "&flatting=1&depositValue=1&paytypeValue=3" + GetFacility(houseRes);
                addurl = "http://agent.taofang.com/rent/add";
                photoBrowser = "http://agent.taofang.com/rent/photo/";
                editUrl = "http://agent.taofang.com/rent/edit/";
            }
            // isEdit is set to false in PublishHouseRes, so the batch publish takes the else
            // branch.
            if (isEdit)
            {
                customData = customData.Replace("&houseStatus=&oldHouseStatus=&", "&houseStatus=1&oldHouseStatus=1&");
                customData = customData.Replace("&actionType=1", "&actionType=4");
                // Edits post to the edit URL plus the listing's stored WebPublishID, using
                // actionType=4 and status 1.
                String editResult = hh.PostDataToUrl(customData, editUrl + houseRes.WebPublishID);
                if (editResult.Contains("房源保存成功") || editResult.Contains("房源发布成功"))
                {
                    return houseRes.Title + "，修改结果：【发布成功】&\r\n";
                }
                else
                {
                    return "修改失败";
                }
            }
            else
            {
                // The add request's result is judged only by markers in the returned text.
                String text = hh.PostDataToUrl(customData, addurl);
                // This check must come before the general "The URL has moved" test below, because
                // a redirect to the login page also contains that phrase and would otherwise count
                // as a success.
                if (text.Contains(@"The URL has moved <a href=""http://passport.taofang.com/agent/login"">here</a>"))
                {
                    return houseRes.Title + "，发布结果：【发布失败】该帐号不是经纪人帐号\r\n";
                }

                String houseId = "";
                String reResult = "";
                String error = "";
                // Any other redirect means the add was accepted, and the redirect text carries the
                // new house id.
                if (text.Contains("The URL has moved"))//发布成功
                {
                    //发图片
                    houseId = Common.GetHtmlString(text, photoBrowser, "?");
                    // The id is the text between the photo-page prefix and "?". The same body is
                    // then posted again to edit/{id} with actionType=3, and that reply decides
                    // whether the result reads as success.
                    string saveResult = hh.PostDataToUrl(customData.Replace("&actionType=1", "&actionType=3"), editUrl + houseId);
                    if (saveResult.Contains("房源保存成功") || saveResult.Contains("房源发布成功"))
                    {
                        reResult = houseRes.Title + "，发布结果：【发布成功】&\r\n";
                    }
                    else
                    {
                        // Takes the error text from the errors paragraph, or, if that is empty,
                        // from the trimmed warning div.
                        error = Common.GetHtmlString(saveResult, "<p class=\"errors actno\">", "<");
                        if (error == "") error = Common.TrimString(Common.GetHtmlString(saveResult, "<div class=\"warm\">", "<"));
                        reResult = houseRes.Title + "，发布结果：【发布失败，" + error + "】&\r\n";
                    }
                    string houseKind = "rent";
                    if (houseRes.PublishType == "出售")
                    {
                        houseKind = "resale";
                    }
                    // Pictures are uploaded after a successful add, whether or not the follow-up
                    // save succeeded. The kind is "resale" only for "出售" and "rent" for every
                    // other type.
                    UploadPicture(houseRes, houseId,houseKind);
                }
                else
                {
                    houseId = "";
                    error = Common.GetHtmlString(text, "<p class=\"errors actno\">", "<");
                    if (error == "") error = Common.GetHtmlString(text, "validationPrompt(\"", "\"");
                    reResult = houseRes.Title + "，发布结果：【发布失败，" + error + "】&\r\n"; ;
                }
                // InsertResult runs for success and failure alike. It gets "发布成功" when the result
                // text contains "成功", and otherwise the scraped error with an empty id.
                InsertResult(houseRes, reResult.Contains("成功") ? "发布成功" : error, houseId);
                return reResult;
            }
        }

        /// <summary>
        /// Splits on '&amp;': "5&amp;20" gives ("5","20"), "5" gives ("5",""), and extra parts
        /// after the second are ignored. Split never returns an empty array, so an empty Floor
        /// gives floor "".
        /// </summary>
        private static void GetFloor(HouseResInfo houseRes, out string floor, out string totalfloor)
        {
           
            string[] array = houseRes.Floor.Split('&');
            floor = "";
            totalfloor = "";
            if (array.Length > 1)
            {
                floor = array[0];
                totalfloor = array[1];
            }
            else if (array.Length == 1)
            {
                floor = array[0];
            }
        }

        /// <summary>
        /// fitsID and fitsName are parallel arrays: the code at index i is the site's value for the
        /// name at index i, so both must keep the same order and length.
        /// </summary>
        private string[] fitsID = { "1", "2", "4", "5", "6", "7", "9", "11" };
        private string[] fitsName = { "电视", "宽带", "冰箱", "空调", "洗衣机", "热水器", "电话", "家具" };
        /// <summary>
        /// Returns repeated "&amp;equipments=" pairs. A name found in both HouseEquipment and
        /// Infrastructure is added twice; for example, "冰箱" in both gives
        /// "&amp;equipments=4&amp;equipments=4".
        /// </summary>
        private string GetFacility(HouseResInfo houseRes)
        {
            string fit = "";
            for (int i = 0; i < fitsName.Length; i++)
            {
                if (houseRes.HouseEquipment.Contains(fitsName[i])) fit = fit + "&equipments=" + fitsID[i];
                if (houseRes.Infrastructure.Contains(fitsName[i])) fit = fit + "&equipments=" + fitsID[i];
            }
            return fit;
        }
        HttpHelper hh = new HttpHelper();
        /// <summary>
        /// Type is "rent" or "resale" and id is the house id from Publish; both go into the photo
        /// page URL, the upload fields and the final save.
        /// </summary>
        private void UploadPicture(HouseResInfo houseRes, String id,string Type)
        {

            string url = "http://agent.taofang.com/" + Type + "/photo/" + id;
            string text = hh.GetDataFromUrl(url);
            // Only CR, LF and spaces are stripped, so tabs survive; the estateId search below
            // relies on the tab characters that remain between the attribute name and value.
            text = text.Replace("\r\n", "").Replace("\r", "").Replace(" ", "");
            string estateId = Common.GetHtmlString(text, "name=\"estateId\"\t\t\t\t\t\t\tvalue=\"", "\"");
            string path = Path.GetDirectoryName(Application.ExecutablePath);//获取当前的执行路径
            String photoParams="";
            // Picture paths are taken relative to the executable's folder, and files that do not
            // exist are skipped.
            foreach (HouseResPic hp in houseRes.HousePic)//上传图片
            {
                string localPath = Path.Combine(path, hp.PicUrl);
                if (!File.Exists(localPath))
                {
                    continue;
                }

                // The upload fields are sent as multipart form data together with the file, using
                // the helper's cookie container.
                NameValueCollection data = new NameValueCollection();
                data.Add("Filename", localPath);
                data.Add("type", Type);
                data.Add("queueid", "LDUUSY");
                data.Add("houseid", id);
                data.Add("estateid", estateId);
                data.Add("fileext", @"*.jpg;*.gif;*.png;*.jpeg;*.bmp");
                data.Add("city_id", "606");
                data.Add("category", "inner");
                data.Add("folder", "/" + Type + "/photo/");
                data.Add("Upload", "Submit Query");
                String uploadReply = Upload.PostFile(new Uri("http://agent.taofang.com/upload/photo?hostm=YOUR_HOSTM_TOKEN"), data, localPath, "application/octet-stream", "file", hh.HttpCookieContainer, null, Encoding.GetEncoding("gb2312"));
                // When the reply does not contain the marker string, the thumbnail path (after
                // "m":") and the photo id (after "id":) are read from the reply and appended to
                // photoParams.
                if (!uploadReply.Contains(@"涓嶈兘閲嶅"))
                {
                    photoParams += "&thumbData=http://head.taofang.com/" + Common.GetHtmlString(uploadReply, @"m"":""", "\"") + "&innertype=0&innerPhotoIds=" + Common.GetHtmlString(uploadReply, @"""id"":", ",") + "&innerCover=0&innerInalbums=0";
                }
            }
            // A single savePhoto post links every uploaded photo to the house; it is sent even
            // when no picture was uploaded and photoParams is empty.
            string customData = "defaultPhotoId=0&type=" + Type + "&houseId=" + id + "&estateId=" + estateId + photoParams + "&actionType=1&houseStatus=1&completion=2010&";

            hh.PostDataToUrl(customData, "http://agent.taofang.com/housePhoto/savePhoto");
        }

        /// <summary>
        /// Builds the public listing URL from the id, choosing the sale path for "出售" and the rent
        /// path otherwise, and passes it with the result text to m_events. An empty id gives a URL
        /// with an empty id segment.
        /// </summary>
        private void InsertResult(HouseResInfo houseRes, String publisResult, String id)
        {
            if (m_events != null)
            {
                PublishSiteInfo psfi = new PublishSiteInfo();
                psfi.PublishResult = publisResult;
                string webUrl = "";
                if (houseRes.PublishType == "出售") webUrl = "http://fz.taofang.com/ershoufang/" + id + "-0.html";
                else webUrl = "http://fz.taofang.com/zufang/" + id + "-0.html";
                psfi.PublishedUrl = webUrl;
                psfi.SiteId = SITE_ID;
                psfi.WebPublishID = id;
                m_events.InsertPublishSucceed(houseRes.ID, psfi);
            }
        }

        /// <summary>
        /// Fills the rent add form already loaded in the browser without submitting it; FinePublish
        /// must wait for the page to finish loading before calling it.
        /// </summary>
        private void SetRentHouseInfo(WebBrowser web, HouseResInfo HouseRes, String UserName)
        {
            // The config is reloaded here because this path can run without PublishHouseRes ever
            // having loaded hcm.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "TFW_Config.xml"));
            string houseType = hcm.GetValueByName("房屋类型", HouseRes.SuiteType);
            string floor, totalfloor;
            GetFloor(HouseRes, out floor, out totalfloor);
            string decoration = hcm.GetValueByName("装修", HouseRes.DecorateDegree);
            decoration = (decoration == "") ? "1" : decoration;
            string faceto = hcm.GetValueByName("朝向", HouseRes.Orientations);

            // Walks every input. Radio groups are matched by their name attribute, written with or
            // without quotes in OuterHtml, and the option whose value equals the mapped code is
            // checked.
            HtmlElementCollection inputElements = web.Document.GetElementsByTagName("input");
            // The rent form uses Common.SetRentPrice, while the sale form below uses
            // Common.SetPrice.
            int price = Common.SetRentPrice(HouseRes.Price, HouseRes.Units, HouseRes.BuildingArea);
            for (int i = 0; i < inputElements.Count; i++)
            {
                HtmlElement input = inputElements[i];
                string value;
                if (input.OuterHtml.Contains("name=type") || input.OuterHtml.Contains("name=\"type\""))
                {
                    value = input.GetAttribute("value");
                    if (houseType.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=decoration") || input.OuterHtml.Contains("name=\"decoration\""))
                {
                    value = input.GetAttribute("value");
                    if (decoration.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=faceto") || input.OuterHtml.Contains("name=\"faceto\""))
                {
                    value = input.GetAttribute("value");
                    if (faceto.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=equipments") || input.OuterHtml.Contains("name=\"equipments\""))
                {
                    // Turns the checkbox's code back into its facility name through the parallel
                    // arrays. A code missing from fitsID stays as the raw code, and that code is
                    // searched for in HouseEquipment.
                    value = input.GetAttribute("value");
                    for (int j = 0; j < fitsID.Length; j++)
                    {
                        if (value.Equals(fitsID[j]))
                        {
                            value = fitsName[j];
                            break;
                        }
                    }
                    if (HouseRes.HouseEquipment.Contains(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=labelWords") || input.OuterHtml.Contains("name=\"labelWords\""))
                {
                    // Substring(0, 6) throws for titles shorter than six characters; the exception
                    // is swallowed and the field is left as it was.
                    try
                    {
                        input.SetAttribute("value", HouseRes.Title.Substring(0, 6));
                    }
                    catch
                    {
                    }
                }
            }
            // Fields are set by element id, so a page without one of these ids throws, and
            // FinePublish catches that and reports a failure.
            web.Document.GetElementById("estatename").SetAttribute("value", HouseRes.VillageName);
            web.Document.GetElementById("area").SetAttribute("value", HouseRes.BuildingArea);
            web.Document.GetElementById("price").SetAttribute("value", price.ToString());
            web.Document.GetElementById("deposit").SetAttribute("value", "1"); ;
            web.Document.GetElementById("paytype").SetAttribute("value", "3");
            web.Document.GetElementById("rented1").SetAttribute("checked", "true");
            web.Document.GetElementById("floor").SetAttribute("value", floor);
            web.Document.GetElementById("totalfloor").SetAttribute("value", totalfloor);
            web.Document.GetElementById("beds").SetAttribute("value", HouseRes.BedRoomNum);
            web.Document.GetElementById("livings").SetAttribute("value", HouseRes.LivingRoomNum);
            web.Document.GetElementById("baths").SetAttribute("value", HouseRes.BathRoomNum);
            web.Document.GetElementById("completion").SetAttribute("value", HouseRes.BuildingTime);
            web.Document.GetElementById("facilities1").SetAttribute("checked", "true");
            web.Document.GetElementById("facilities2").SetAttribute("checked", "true");
            web.Document.GetElementById("facilities3").SetAttribute("checked", "true");
            web.Document.GetElementById("title").SetAttribute("value", HouseRes.Title);
            // The memo HTML is written into the body of the first frame whose title contains the
            // editor title.
            foreach (HtmlWindow hw in web.Document.Window.Frames)
            {
                if (hw.Document.Title.Contains("所见即所得编辑器"))
                {
                    hw.Document.Body.InnerHtml = HouseRes.Memo;
                    break;
                }
            }
        }

        /// <summary>
        /// Works like SetRentHouseInfo for the sale form, except that it has no equipment or
        /// deposit fields, uses SetPrice, and checks pright1.
        /// </summary>
        private void SetSoldHouseInfo(WebBrowser web, HouseResInfo HouseRes, String UserName)
        {
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "TFW_Config.xml"));
            string houseType = hcm.GetValueByName("房屋类型", HouseRes.SuiteType);
            string floor, totalfloor;
            GetFloor(HouseRes, out floor, out totalfloor);
            string decoration = hcm.GetValueByName("装修", HouseRes.DecorateDegree);
            decoration = (decoration == "") ? "1" : decoration;
            string faceto = hcm.GetValueByName("朝向", HouseRes.Orientations);

            HtmlElementCollection inputElements = web.Document.GetElementsByTagName("input");
            int price = Common.SetPrice(HouseRes.Price, HouseRes.Units, HouseRes.BuildingArea);
            for (int i = 0; i < inputElements.Count; i++)
            {
                HtmlElement input = inputElements[i];
                string value;
                if (input.OuterHtml.Contains("name=type") || input.OuterHtml.Contains("name=\"type\""))
                {
                    value = input.GetAttribute("value");
                    if (houseType.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=decoration") || input.OuterHtml.Contains("name=\"decoration\""))
                {
                    value = input.GetAttribute("value");
                    if (decoration.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=faceto") || input.OuterHtml.Contains("name=\"faceto\""))
                {
                    value = input.GetAttribute("value");
                    if (faceto.Equals(value))
                    {
                        input.SetAttribute("checked", "true");
                    }
                }
                else if (input.OuterHtml.Contains("name=labelWords") || input.OuterHtml.Contains("name=\"labelWords\""))
                {
                    try
                    {
                        input.SetAttribute("value", HouseRes.Title.Substring(0, 6));
                    }
                    catch
                    {
                    }
                }
            }
            web.Document.GetElementById("estatename").SetAttribute("value", HouseRes.VillageName);
            web.Document.GetElementById("area").SetAttribute("value", HouseRes.BuildingArea);
            web.Document.GetElementById("price").SetAttribute("value", price.ToString());
            web.Document.GetElementById("pright1").SetAttribute("checked", "true");
            web.Document.GetElementById("floor").SetAttribute("value", floor);
            web.Document.GetElementById("totalfloor").SetAttribute("value", totalfloor);
            web.Document.GetElementById("beds").SetAttribute("value", HouseRes.BedRoomNum);
            web.Document.GetElementById("livings").SetAttribute("value", HouseRes.LivingRoomNum);
            web.Document.GetElementById("baths").SetAttribute("value", HouseRes.BathRoomNum);
            web.Document.GetElementById("completion").SetAttribute("value", HouseRes.BuildingTime);
            web.Document.GetElementById("rented1").SetAttribute("checked", "true");
            web.Document.GetElementById("title").SetAttribute("value", HouseRes.Title);
            foreach (HtmlWindow hw in web.Document.Window.Frames)
            {
                if (hw.Document.Title.Contains("所见即所得编辑器"))
                {
                    hw.Document.Body.InnerHtml = HouseRes.Memo;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string and does nothing with either table.
        /// </summary>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            return "";
        }

        /// <summary>
        /// Always returns false without reading the URL.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            return false;
        }

        /// <summary>
        /// Returns the joined result lines of every listing, "登录失败" when login fails, or "失败" plus
        /// the message if any step throws, in which case earlier result lines are lost.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            try
            {
                // Stored before the login so that InsertResult can report every listing in this
                // batch.
                m_events = events;                
                string re = VerifyLogin(userName, passWord, events);
                if (re.Contains("成功"))
                {
                    isEdit = false;
                    // Publish depends on hcm being loaded here before the loop starts.
                    hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "TFW_Config.xml"));
                    string result = "";
                    for (int i = 0; i < houseResList.Count; i++)
                    {
                        HouseResInfo houseRes = houseResList[i];
                        result += Publish(userName, passWord, houseRes);
                    }

                    return result;
                }
                return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }            
        }
        /// <summary>
        /// Sends the refresh request for on-shelf rent listings and then resale listings, returning
        /// success when at least one of the two requests did not get the interval-error reply.
        /// </summary>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            try
            {
                string re = VerifyLogin(userName, passWord, events);
                string[] urls = new string[] { "http://agent.taofang.com/rent/manage/list/onshelve",
                "http://agent.taofang.com/resale/manage/list/onshelve"};
                if (re.Contains("成功"))
                {
                    int refreshedCount = 0;
                    foreach (string url in urls)
                    {
                        string text = hh.GetDataFromUrl(url);
                        // Matches hidden spans such as <span class="houseid"
                        // style="display:none">(123). Because \d* also allows empty parentheses,
                        // such an empty id is skipped below.
                        Regex r = new Regex(@"<span class=""houseid"" style=""display:none"">\(\d*\)");
                        MatchCollection mc = r.Matches(text);
                        string ids = "";
                        foreach (Match m in mc)
                        {
                            string houseId = m.Value.Replace("<span class=\"houseid\" style=\"display:none\">(", "").Replace(")", "");
                            if (houseId == "") continue;
                            ids = ids + "&ids=" + houseId;
                        }
                        // The ids string starts with "&", so placing it at vcrUrl={0} leaves
                        // vcrUrl empty and adds separate ids parameters; for example, ids 12 and
                        // 34 give "vcrUrl=&ids=12&ids=34".
                        string query = @"http://agent.taofang.com/rent/manage/booking?filter=onshelve&labels=&vcrUrl={0}&fromQuery=estateid%3D%26areaid%3D%26priceid%3D%26layoutid%3D%26houseid%3D%26%26sortType%3D0%26start%3D0";
                        if (url.Contains("resale"))
                        {
                            query = @"http://agent.taofang.com/resale/manage/booking?filter=onshelve&labels=&vcrUrl={0}&fromQuery=estateid%3D%26areaid%3D%26priceid%3D%26layoutid%3D%26houseid%3D%26%26sortType%3D0%26start%3D0";
                        }
                        if (ids == "") continue;
                        string reply = hh.GetDataFromUrl(string.Format(query, ids));
                        // Any reply without the five-minute-interval message counts as a refreshed
                        // list.
                        if (!reply.Contains("刷新失败了，两次刷新之间至少间隔5分钟。"))
                        {
                            refreshedCount++;
                        }
                    }
                    // When neither list had ids, both are skipped, the count stays 0, and the
                    // interval message is returned.
                    if (refreshedCount > 0) return "刷新成功";
                    return "刷新失败，两次刷新之间至少间隔5分钟。";
                }
                return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败，" + ex.Message;
            }            
        }
        private bool isEdit = false;
        /// <summary>
        /// Returns "成功", or the URL-decoded text after "errinfo=" when the reply contains
        /// "errinfo". Callers that check for "成功" depend on that word. The events parameter is not
        /// read.
        /// </summary>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            string customData = @"forward=&referer=&username={0}&password={1}&verifycode=&btnSubmit={2}";
            string request = string.Format(customData, HttpUtility.UrlEncode(userName, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode("登陆", Encoding.GetEncoding("utf-8")));
            string loginReply = hh.PostDataToUrl(request, "http://passport.taofang.com/agent/login/do");
            if (loginReply.Contains("errinfo"))
            {
                loginReply = Common.GetHtmlString(loginReply, "errinfo=", "\"");
                loginReply = HttpUtility.UrlDecode(loginReply);
                return loginReply;
            }

            return "成功";
        }
        /// <summary>
        /// Returns an empty string without contacting the site.
        /// </summary>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            
            return "";
        }              
       
        /// <summary>
        /// Collects WebPublishIDs into a sale list and a rent list, skipping listings without an
        /// id, and sends one delete request per non-empty list using the same vcrUrl parameter
        /// pattern as the refresh.
        /// </summary>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            try
            {
                string re = VerifyLogin(userName, passWord, null);
                if (re.Contains("成功"))
                {
                    string ids="";
                    string sold="";
                    foreach (HouseResInfo hr in houseResList)
                    {
                        if (hr.WebPublishID == "") continue;
                        if(hr.PublishType=="出售")
                        {
                            sold = sold + "&ids=" + hr.WebPublishID;
                        }
                        else
                        {
                            ids = ids + "&ids=" + hr.WebPublishID;
                        }
                    }
                    if (ids != "") 
                    {
                        hh.GetDataFromUrl(string.Format("http://agent.taofang.com/rent/manage/delHouse?filter=onshelve&labels=&vcrUrl={0}&fromQuery=estateid%3D%26areaid%3D%26priceid%3D%26layoutid%3D%26houseid%3D%26%26sortType%3D0%26start%3D0",ids));
                    }
                    if (sold != "") 
                    {
                        hh.GetDataFromUrl(string.Format("http://agent.taofang.com/resale/manage/delHouse?filter=onshelve&labels=&vcrUrl={0}&fromQuery=estateid%3D%26areaid%3D%26priceid%3D%26layoutid%3D%26houseid%3D%26%26sortType%3D0%26start%3D0",sold));
                    }
                    // The delete replies are not read, so "删除成功" reflects only a successful login.
                    return "删除成功";
                }
                return "删除失败";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }

        /// <summary>
        /// Uses exact equality with "成功", unlike the Contains checks in the other operations.
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string re = VerifyLogin(userName, passWord, null);
                if (re =="成功" )
                {
                    // Hands each cookie from the helper's login to Common.InternetSetCookie for
                    // the agent host before navigating, so that the navigation starts only after
                    // every cookie has been handed over.
                    CookieCollection cc = MELVITIA.Housing.Core.Methods.Common.GetAllCookies(hh.HttpCookieContainer);
                    foreach (Cookie c in cc)
                    {
                        MELVITIA.Housing.Core.Methods.Common.InternetSetCookie("http://agent.taofang.com/", c.Name, c.Value);
                    }
                    web.Navigate("http://agent.taofang.com/resale/manage/list/onshelve");
                    return "成功";
                }
                return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败：" + ex.Message;
            }            
        }
       
        /// <summary>
        /// Opens the sale or rent add page and fills it through SetSoldHouseInfo or
        /// SetRentHouseInfo, leaving submission to the user; UserName is passed along and Phone is
        /// not read.
        /// </summary>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            try
            {
                if (HouseRes.PublishType.Equals("出售"))
                {
                    web.Navigate("http://agent.taofang.com/resale/add");
                    // Application.DoEvents pumps messages until the document is complete, because
                    // the form-filling methods need the loaded DOM.
                    while (web.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    SetSoldHouseInfo(web, HouseRes, UserName);
                }
                else
                {
                    web.Navigate("http://agent.taofang.com/rent/add");
                    while (web.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    SetRentHouseInfo(web, HouseRes, UserName);
                }
            }
            catch (Exception e)
            {
                // Returns the full exception text, including the stack trace, rather than only the
                // message.
                return "失败，"+e.ToString();
            }
            return "成功";
        }
    }
}
