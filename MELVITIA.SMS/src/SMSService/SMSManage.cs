#pragma warning disable 1591

namespace MELVITIA.SMS.SMSService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SMSManageSoap", Namespace="http://tempuri.org/")]
    public class SMSManage : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SMSManage() {
            this.Url = global::MELVITIA.SMS.Properties.Settings.Default.PR_SMS_SMSService_SMSManage;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Login(string userName, string passWord) {
            object[] results = this.Invoke("Login", new object[] {
                        userName,
                        passWord});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EMSMSSent", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EMSMSSent(string userName, string passWord, string phoneNo, string content) {
            object[] results = this.Invoke("EMSMSSent", new object[] {
                        userName,
                        passWord,
                        phoneNo,
                        content});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSMSNumInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetSMSNumInfo(string userName, string passWord) {
            object[] results = this.Invoke("GetSMSNumInfo", new object[] {
                        userName,
                        passWord});
            return ((int[])(results[0]));
        }
    }
}

#pragma warning restore 1591
