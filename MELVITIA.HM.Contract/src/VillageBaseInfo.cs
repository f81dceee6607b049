/*
 * Describes a building complex by name, ID, address, area and sub-area, each a plain string
 * property with no validation.
 */
namespace MELVITIA.HM.Contract
{
  public class VillageBaseInfo
    {
        /// <summary>
        /// 楼盘名称
        /// </summary>
        private string _name;
        /// <summary>
        /// 楼盘ID
        /// </summary>
        private string _id;
        /// <summary>
        /// 楼盘地址
        /// </summary>
        private string _address;
        /// <summary>
        /// 楼盘所属区域
        /// </summary>
        private string _area;
        /// <summary>
        /// 楼盘所属板块
        /// </summary>
        private string _road;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// ID and Name are stored independently, and neither is checked for null or uniqueness.
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Similar values exist on HouseResInfo as DetialAddress, AreaAddress and RoadAddress, but
        /// nothing copies them between the two classes.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public string Area
        {
            get { return _area; }
            set { _area = value; }
        }

        public string Road
        {
            get { return _road; }
            set { _road = value; }
        }
    }
}
