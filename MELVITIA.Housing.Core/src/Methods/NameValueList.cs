/*
 * The XmlSerializer form of the Config/*.xml mapping files that HouseConfigManage reads:
 *
 *   <NameValueList>
 *     <NameValues Type="区域">
 *       <NameValue Name="思明区" Value="12" PRName="思明" />
 *     </NameValues>
 *   </NameValueList>
 *
 * Name is the program's wording, Value the site's code for it and PRName the program's own name
 * where it differs.
 */
using System.Xml.Serialization;

namespace MELVITIA.Housing.Core.Methods
{
    [XmlRoot("NameValueList")]
    public class NameValueList
    {
        private NameValueListNameValues[] nameValues;

        [XmlElement("NameValues")]
        public NameValueListNameValues[] NameValues
        {
            get { return nameValues; }
            set { nameValues = value; }
        }
    }

    public class NameValueListNameValues
    {
        private string type;
        private NameValueListNameValuesNameValue[] nameValue;

        [XmlAttribute]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        [XmlElement("NameValue")]
        public NameValueListNameValuesNameValue[] NameValue
        {
            get { return nameValue; }
            set { nameValue = value; }
        }
    }

    public class NameValueListNameValuesNameValue
    {
        private string name = "";
        private string value = "";
        private string prName = "";

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        [XmlAttribute]
        public string PRName
        {
            get { return prName; }
            set { prName = value; }
        }
    }
}
