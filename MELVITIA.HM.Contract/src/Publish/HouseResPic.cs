/*
 * Pairs a picture description with its URL: the empty constructor leaves both null for setter use,
 * and the two-argument one assigns them together.
 */
namespace MELVITIA.HM.Contract.Publish
{
  public  class HouseResPic
    {
      private string picDescribe;
      private string picUrl;

      public HouseResPic()
      {

      }

      /// <summary>
      /// 构造函数
      /// </summary>
      public HouseResPic(string picdesc, string picurl)
      {
          picDescribe = picdesc;
          picUrl = picurl;
      }

      public string PicDescribe
      {
          get { return picDescribe; }
          set { picDescribe = value; }
      }

      public string PicUrl
      {
          get { return picUrl; }
          set { picUrl = value; }
      }
    }
}
