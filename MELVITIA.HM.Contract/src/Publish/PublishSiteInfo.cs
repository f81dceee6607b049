/*
 * Records the outcome of sending a listing to one website: a site key, a result, the link to the
 * published entry and a web publish ID. Each is a plain string behind a get/set property, with no
 * checks.
 */
namespace MELVITIA.HM.Contract.Publish
{
  public  class PublishSiteInfo
    {
        /// <summary>
        /// 网站标识
        /// </summary>
        private string _siteId;
        /// <summary>
        /// 发布结果：发布成功/发布失败
        /// </summary>
        private string _publishResult;
        /// <summary>
        /// 网站发布实体详细链接
        /// </summary>
        private string _publishedUrl;
        /// <summary>
        /// This field has no comment of its own; the WebPublishID property below documents it.
        /// </summary>
        private string _webPublishID;
        /// <summary>
        /// 网站标识
        /// </summary>
        public string SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        /// <summary>
        /// 发布结果：发布成功/发布失败
        /// </summary>
        public string PublishResult
        {
            // The result is free text rather than a flag, so a check must match the exact success
            // or failure wording the writer stored.
            get { return _publishResult; }
            set { _publishResult = value; }
        }

        /// <summary>
        /// 网站发布实体详细链接
        /// </summary>
        public string PublishedUrl
        {
            get { return _publishedUrl; }
            set { _publishedUrl = value; }
        }

        /// <summary>
        /// 网络信息Id
        /// </summary>
        public string WebPublishID
        {
            get { return _webPublishID; }
            set { _webPublishID = value; }
        }
    }
}
