/*
 * Plain holder for one website's settings: its name and page addresses, refresh and extraction
 * support, city details and default credentials. It has no behaviour beyond storing the values it
 * is given.
 */
namespace MELVITIA.Housing.Core.PropertiesClass
{
    /// <summary>
    /// 站点信息
    /// </summary>
    public class SiteProperties
    {
        /// <summary>
        /// 站点名称
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// 站点首页URL
        /// </summary>
        public string SiteUrl { get; set; }
        
        /// <summary>
        /// 注册页URL
        /// </summary>
        public string RegUrl { get; set; }

        /// <summary>
        /// 登陆页URL
        /// </summary>
        public string LoginUrl { get; set; }

        /// <summary>
        /// 是否可刷新
        /// </summary>
        public bool CanRefresh { get; set; }

        /// <summary>
        /// 是否可采集
        /// </summary>
        public bool CanExtract { get; set; }

        /// <summary>
        /// 用户发布标识
        /// </summary>
        public int UserFlog { get; set; }

        /// <summary>
        /// Backing field for AssType. The property adds no checks, so the string is kept exactly as
        /// assigned, in the sale/rent code format given in the summary below.
        /// </summary>
        private string _AssType;
        /// <summary>
        /// 委托类型标识集合：出售0_2/出租1_2
        /// </summary>
        public string AssType
        {
            get { return _AssType; }
            set { _AssType = value; }
        }

        /// <summary>
        /// 对应模块的Type值
        /// </summary>
        public string SiteState { get; set; }

        /// <summary>
        /// 委托界面复选框是否可见
        /// </summary>
        public bool SiteVisible { get; set; }

        /// <summary>
        /// 城市ID
        /// </summary>
        public string CityID { get; set; }

        /// <summary>
        /// 城市名称
        /// </summary>
        public string CityName { get; set; }

        /// <summary>
        /// 其他城市项
        /// </summary>
        public string CityStr { get; set; }

        /// <summary>
        /// 默认用户名
        /// </summary>
        public string DefaultUserName { get; set; }

        /// <summary>
        /// 默认密码
        /// </summary>
        public string DefaultPassword { get; set; }
    }
}
