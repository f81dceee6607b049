using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MELVITIA.HM.Contract.Publish;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// The two listings of HousingMaster/listings.xml, titles marked by the test and pictures at
    /// their absolute paths; a file of them for HousingMaster; the stand-in's listing of a title.
    /// </summary>
    internal static class SampleListings
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<HouseResInfo>));

        public static List<HouseResInfo> Read(WebStandIn web, string mark)
        {
            List<HouseResInfo> list;
            using (FileStream fs = File.OpenRead(Path.Combine(web.Root, "HousingMaster", "listings.xml")))
                list = (List<HouseResInfo>)Serializer.Deserialize(fs);
            foreach (HouseResInfo res in list)
            {
                res.Title += " " + mark;
                foreach (HouseResPic pic in res.HousePic)
                    pic.PicUrl = Path.Combine(web.Root, "HousingMaster", pic.PicUrl);
            }
            return list;
        }

        public static string Write(List<HouseResInfo> list)
        {
            string file = Path.GetTempFileName();
            using (FileStream fs = File.Create(file))
                Serializer.Serialize(fs, list);
            return file;
        }

        /// <summary>
        /// The listing with this title in the module's state (its key added as "id"), or null.
        /// </summary>
        public static Dictionary<string, object> Find(WebStandIn web, string module, string title)
        {
            Dictionary<string, object> state = web.State(module);
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)state["listings"])
            {
                Dictionary<string, object> item = (Dictionary<string, object>)pair.Value;
                if ((string)item["title"] == title)
                {
                    item["id"] = pair.Key;
                    return item;
                }
            }
            return null;
        }

        public static object Field(Dictionary<string, object> item, string name)
        {
            return ((Dictionary<string, object>)item["fields"])[name];
        }
    }
}
