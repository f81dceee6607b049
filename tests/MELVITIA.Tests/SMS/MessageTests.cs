using System;
using System.Configuration;
using System.Threading;
using MELVITIA.SMS;
using Xunit;

namespace MELVITIA.Tests.SMS
{
    /// <summary>
    /// Message against the SMS stand-in (accounts from stubs/web/data/sms.json).
    /// </summary>
    [Collection("web")]
    public class MessageTests
    {
        private readonly WebStandIn service;

        public MessageTests(WebStandIn service)
        {
            this.service = service;
            // the service URL, as a host program's config sets it
            SettingsBase settings = (SettingsBase)typeof(Message).Assembly
                .GetType("MELVITIA.SMS.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["PR_SMS_SMSService_SMSManage"] = service.Url + "/SMSManage.asmx";
        }

        [Fact]
        public void LoginWithTheRightPasswordAnswersEmpty()
        {
            Assert.Equal("", new Message("office", "office123").Login());
        }

        [Fact]
        public void GetBalanceIsTheThirdElement()
        {
            // the hash covers the trimmed password
            Assert.Equal(3, new Message("office", " office123 ").GetBalance());
        }

        [Fact]
        public void SentTakesOneFromTheBalance()
        {
            Message m = new Message("agent", "agent123");
            int before = m.GetBalance();
            Assert.Equal("", m.Sent("13800000000", "房源已更新"));
            Assert.Equal(before - 1, m.GetBalance());
            string kept = "SMS from agent to 13800000000: 房源已更新";
            for (int i = 0; i < 50 && !service.Output.Contains(kept); i++)
                Thread.Sleep(100);
            Assert.Contains(kept, service.Output);
        }

        [Fact]
        public void EmptyUserOrPasswordThrows()
        {
            Assert.Equal("用户或密码为空", Assert.Throws<Exception>(() => new Message("", "agent123").Login()).Message);
            Assert.Equal("用户或密码为空", Assert.Throws<Exception>(() => new Message("agent", null).Sent("138", "x")).Message);
        }

        [Fact]
        public void WrongPasswordCodeBecomesTheException()
        {
            // The service's code -2 for a wrong password is thrown unchanged as the exception
            // message.
            Assert.Equal("-2", Assert.Throws<Exception>(() => new Message("agent", "wrong").Sent("138", "x")).Message);
        }

        [Fact]
        public void ZeroBalanceRefusesToSend()
        {
            Assert.Equal("余额不足不能发送", Assert.Throws<Exception>(() => new Message("empty", "empty123").Sent("138", "x")).Message);
        }
    }
}
