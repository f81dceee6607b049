/*
 * Holds a publishing user's account name and contact phone as plain strings, and the phone format
 * is not validated.
 */
namespace MELVITIA.HM.Contract.Publish
{
   public class PublishUserInfo
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        private string _userName;

        /// <summary>
        /// 联系电话
        /// </summary>
        private string _phone;

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }
    }
}
