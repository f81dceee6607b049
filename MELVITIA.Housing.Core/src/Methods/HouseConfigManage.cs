/*
 * Loads a NameValueList from an XML file and answers lookups against it. The list holds groups
 * tagged by a Type string, and each group holds entries with Name, Value and PRName. Every lookup
 * first picks the first group whose Type equals the given type. It then scans that group's entries
 * in file order and stops at the first match, so duplicate types or names resolve to the earliest
 * one. Only the path constructor or assigning NvList loads data; the parameterless constructor
 * leaves the list null.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;


namespace MELVITIA.Housing.Core.Methods
{
    public   class HouseConfigManage
    {
          /// <summary>
          /// Deserialized root. It stays null when no file was loaded or loading failed, because
          /// every failure is swallowed.
          /// </summary>
          private NameValueList _nVList;

          public HouseConfigManage()
        { 
           
        }

        public NameValueList NvList
        {
            set
            {
                this._nVList = value;
            }
            get
            {
                return this._nVList; 
            }
        }


          public HouseConfigManage(string path)
          {
              try
              {

                  // Exceptions are swallowed here and inside XmlDeserialize, so a missing or
                  // malformed file gives an object without a list rather than an error.
                  this.XmlDeserialize(path);

              }
              catch
              {
                  
              }
          }

          #region 反序列化Xml文件
          private void XmlDeserialize(string path)
          {
              try
              {
                  using (StreamReader rd = new StreamReader(path))
                  {
                      XmlSerializer xml = new XmlSerializer(typeof(NameValueList));

                      object deserialized = xml.Deserialize(rd);
                      rd.Close();
                      // NvList is assigned only after the whole file has been read; on any
                      // exception it keeps its prior value.
                      this.NvList = deserialized as NameValueList;
                  }
              }
              catch  { }
          }
          #endregion

          #region 所有列表属性
          private NameValueListNameValues GetNameValueListByType(string type)
          {
              // A file that was not loaded has no groups, so every lookup gives an empty result.
              if (NvList == null || NvList.NameValues == null)
                  return null;
              foreach (NameValueListNameValues nv in NvList.NameValues)
              {
                  // Exact, case-sensitive comparison. When no group has this type it returns null,
                  // and the public lookups turn that into an empty result.
                  if (nv.Type.Equals(type))
                      return nv;
              }
              return null;
          }
          #endregion

          #region 类型获取方法
          public string GetValueByName(string type, string name)
          {
              NameValueListNameValues nvs = this.GetNameValueListByType(type);
              if (nvs == null)
                  return "";

              foreach (NameValueListNameValuesNameValue nv in nvs.NameValue)
              {
                  // Spaces are removed from the stored name but not from the argument. A stored "A
                  // B" therefore matches "AB" and never "A B", so callers must pass names without
                  // spaces.
                  if (nv.Name.Replace(" ", "").Equals(name))
                      return nv.Value;
              }
              return "";
          }

          public List<string> GetValueNameByPRName(string type, string PrName)
          {
              List<string> sList = new List<string> ();
              NameValueListNameValues nvs = this.GetNameValueListByType(type);
              if (nvs == null)
              {

                  return sList;
              }
              
              foreach (NameValueListNameValuesNameValue nv in nvs.NameValue)
              {
                  // Both sides are trimmed. The result is [Value, Name] of the first match, so
                  // callers read index 0 as the value and index 1 as the name; it is empty when
                  // the type or PRName is not found.
                  if (nv.PRName .Trim ().Equals(PrName.Trim ()))
                  {
                      sList.Add(nv.Value);

                      sList.Add(nv.Name);
                      
                      break;
                  }
              }
              return sList ;
          }



          public string GetValueByLikeName(string type, string name)
          {
              NameValueListNameValues nvs = this.GetNameValueListByType(type);
              if (nvs == null)
                  return "";

              foreach (NameValueListNameValuesNameValue nv in nvs.NameValue)
              {
                  // The stored name must occur inside the argument: stored "North" matches name
                  // "North Road 5". The first such entry in file order wins, so an earlier short
                  // name can shadow a longer, more specific one, and an empty stored name matches
                  // any argument.
                  if (name.Contains(nv.Name))
                     
                      return nv.Value;
              }
              return "";
          }
          #endregion
    }
}
