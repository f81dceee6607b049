/*
 * Callbacks through which listing operations report each named task's error, success, warning or
 * suspension, record a successful post, and get a captcha code from the user.
 */
using MELVITIA.HM.Contract.Publish;
using System.Drawing;

namespace MELVITIA.Housing.Core.Interface
{
    public interface IHouseResEvent
    {
        void OnError(string taskName, string mess);

        void OnSucceed(string taskName);

        void OnWarning(string taskName, string mess);

        void OnSuspend(string taskName, string mess);

        void InsertPublishSucceed(string resId,PublishSiteInfo info);

        //获取验证码
        string ShowCheckCode(Image img);

        //加载等待时间
        string GetLoadTimer(string code);
    }

}
