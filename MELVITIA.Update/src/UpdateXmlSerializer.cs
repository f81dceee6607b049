/*
 * Reads and writes UpdateConfig as XML with XmlSerializer. Load reads the path it is given, but
 * Save always writes update.xml next to the executable, so a config loaded from elsewhere is saved
 * to that fixed location.
 */
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

namespace MELVITIA.Update
{
    public class UpdateXmlSerializer
    {
        /// <summary>
        /// 加载更新配置
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static UpdateConfig Load(string fileName)
        {
            XmlSerializer xs = new XmlSerializer(typeof(UpdateConfig));
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            try
            {
                // A malformed file throws from Deserialize; the finally block still closes the
                // stream.
                return xs.Deserialize(fs) as UpdateConfig;
            }
            finally
            {
                fs.Close();
            }
        }
        /// <summary>
        /// 保存更新配置
        /// </summary>
        /// <param name="config"></param>
        public static void Save(UpdateConfig config)
        {
            XmlSerializer xs = new XmlSerializer(typeof(UpdateConfig));
            string file = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "update.xml");
            if (File.Exists(file))
            {
              // CreateNew below fails if the file exists, so it is deleted first and the new
              // content fully replaces the old.
              File.Delete(file);
            }
            FileStream fs = new FileStream(file, FileMode.CreateNew, FileAccess.ReadWrite);
            try
            {
                xs.Serialize(fs, config);
            }
            finally
            {
                fs.Close();
            }
        }
    }
}
