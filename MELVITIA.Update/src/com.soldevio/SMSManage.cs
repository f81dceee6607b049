#pragma warning disable 1591

namespace MELVITIA.Update.com.soldevio {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SMSManageSoap", Namespace="http://tempuri.org/")]
    public class SMSManage : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public SMSManage() {
            this.Url = global::MELVITIA.Update.Properties.Settings.Default.Update_com_soldevio_SMSManage;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAppUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetAppUpdate(string appName, string versionNo) {
            object[] results = this.Invoke("GetAppUpdate", new object[] {
                        appName,
                        versionNo});
            return ((System.Data.DataSet)(results[0]));
        }
    }
}

#pragma warning restore 1591
