/*
 * Holds an image file name together with its description as a plain pair of get/set properties.
 */
namespace MELVITIA.Housing.Core
{
    public class ResImgeList
    {
       
        private string filename;

		public string FileName
		{
			get { return filename; }
			set { filename = value; }
		}
       
        private string des;

		public string Des
		{
            get { return des; }
            set { des = value; }
		}
    }
}
