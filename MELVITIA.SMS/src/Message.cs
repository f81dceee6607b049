/*
 * Sends text messages through the SMSManage web service client using a stored user name and
 * password. Before each service call the trimmed user name and password are concatenated and
 * passed through Md5Helper.MSEncrypt. Sending and balance queries each log in first and throw the
 * returned text if login reports anything. Empty credentials raise an exception instead of calling
 * the service.
 */
using System;
using MELVITIA.SMS.SMSService;
using MELVITIA.Common;

namespace MELVITIA.SMS
{
    public class Message
    {

        #region 属性

        /// <summary>
        /// Created once in the constructor and reused by every login, send and balance call.
        /// </summary>
        private SMSManage m_service;

        private string m_userName;

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get
            {
                return m_userName;
            }
            set
            {
                m_userName = value;

            }
        }

        private string m_passWord;

        public string PassWord
        {
            get
            {
                return m_passWord;
            }
            set
            {
                m_passWord = value;
            }
        }

        #endregion

        #region 私有方法
        private string GetEncryptPassWord()
        {
            // Only this path trims, so a whitespace-only password passes the emptiness checks but
            // is sent as an empty string.
            return Md5Helper.MSEncrypt(UserName.Trim() + PassWord.Trim());
        }
        #endregion

        public Message(string userName, string passWord)
        {
            UserName = userName;
            PassWord = passWord;
            m_service = new SMSManage();
        }

        /// <summary>
        /// 登录平台
        /// </summary>
        /// <returns>返回空表示成功登录其他的错误代码</returns>
        public string Login()
        {
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(PassWord))
            {
                // The caller decides success: Sent and GetBalance treat a null or empty reply as a
                // successful login.
                return m_service.Login(UserName, GetEncryptPassWord());
            }
            else
            {
                throw new Exception("用户或密码为空");
            }
        }
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="phoneNo">手机号</param>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public string Sent(string phoneNo, string content)
        {
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(PassWord))
            {
                string msg = Login();
                if (!string.IsNullOrEmpty(msg))
                    throw new Exception(msg);
                // GetBalance logs in again, so each send makes two Login calls before the message
                // goes out.
                if (GetBalance() <= 0)
                    throw new Exception("余额不足不能发送");
                return m_service.EMSMSSent(UserName, GetEncryptPassWord(), phoneNo, content);
            }
            else
            {
                throw new Exception("用户或密码为空");
            }
        }
        /// <summary>
        /// 剩余条数
        /// </summary>
        /// <returns></returns>
        public int GetBalance()
        {
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(PassWord))
            {
                string msg = Login();
                if (!string.IsNullOrEmpty(msg))
                    throw new Exception(msg);
                var data = m_service.GetSMSNumInfo(UserName, GetEncryptPassWord());
                if (data == null)
                    return 0;
                // The remaining count is the third array element, so a reply of length 3 returns
                // data[2], while a shorter reply or null yields 0, which Sent treats as no
                // balance.
                if (data.Length > 2)
                    return data[2];
                else
                    return 0;
            }
            else
            {
                throw new Exception("用户或密码为空");
            }
        }
    }
}
