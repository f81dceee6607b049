using System;
using System.Collections.Generic;
using System.IO;
using MELVITIA.HM.Contract.Publish;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// HousingMaster/listings.xml for the site tests, run through HousingMaster; and the listings a
    /// site module of the stand-in holds (/_state/&lt;module&gt;).
    /// </summary>
    internal static class ListingsFile
    {
        /// <summary>
        /// The two listings, pictures at absolute paths, titles and descriptions made unique (the
        /// stand-in keeps what earlier tests published).
        /// </summary>
        public static List<HouseResInfo> Read(WebStandIn web)
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            List<HouseResInfo> list = SampleListings.Read(web, tag);
            foreach (HouseResInfo h in list)
                h.Memo += tag;
            return list;
        }

        /// <summary>
        /// HousingMaster's command on the listings (account agent/secret): what it printed and returned.
        /// </summary>
        public static string Run(string command, string type, List<HouseResInfo> list)
        {
            string file = SampleListings.Write(list);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                output.WriteLine(HousingMaster.Program.Run(new[] { command, type, "agent", "secret", file }));
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            return output.ToString();
        }

        /// <summary>
        /// The listing the module holds whose field has the value, or null.
        /// </summary>
        public static Dictionary<string, object> Stored(WebStandIn web, string module, string field, string value)
        {
            Dictionary<string, object> state = web.State(module);
            foreach (Dictionary<string, object> listing in (object[])state["listings"])
                if (value.Equals(Field(listing, field)))
                    return listing;
            return null;
        }

        /// <summary>
        /// A posted field of a stored listing.
        /// </summary>
        public static object Field(Dictionary<string, object> listing, string name)
        {
            object value;
            ((Dictionary<string, object>)listing["fields"]).TryGetValue(name, out value);
            return value;
        }
    }
}
