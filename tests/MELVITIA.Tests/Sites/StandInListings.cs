using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// HousingMaster's run as the program prints it (what the events printed, then the result);
    /// HousingMaster/listings.xml as a file for HousingMaster (titles marked, pictures at their
    /// absolute paths, the given (from, to) changes), and the listings of a stand-in module's state.
    /// </summary>
    internal static class StandInListings
    {
        public static string Printed(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                printed.WriteLine(HousingMaster.Program.Run(args));
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString().TrimEnd();
        }

        public static string File(WebStandIn web, string mark, params string[] changes)
        {
            string xml = System.IO.File.ReadAllText(Path.Combine(web.Root, "HousingMaster", "listings.xml"))
                .Replace("<Title>", "<Title>" + mark + " ")
                .Replace("<PicUrl>", "<PicUrl>" + Path.Combine(web.Root, "HousingMaster") + "/");
            for (int i = 0; i < changes.Length; i += 2)
                xml = xml.Replace(changes[i], changes[i + 1]);
            string file = Path.GetTempFileName();
            System.IO.File.WriteAllText(file, xml);
            return file;
        }

        /// <summary>
        /// The listings in the module's state whose title (field titleField) starts with mark.
        /// </summary>
        public static List<Dictionary<string, object>> Stored(WebStandIn web, string module, string titleField, string mark)
        {
            string json = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(web.Url + "/_state/" + module);
            object listings = ((Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json))["listings"];
            IEnumerable<object> items = listings as object[] ?? (IEnumerable<object>)((Dictionary<string, object>)listings).Values;
            return items.Cast<Dictionary<string, object>>().Where(l => ((string)l[titleField]).StartsWith(mark)).ToList();
        }
    }
}
