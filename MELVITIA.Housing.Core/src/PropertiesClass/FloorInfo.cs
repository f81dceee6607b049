/*
 * Holds a listing's floor position as two plain strings, the current floor and the building's
 * total floors, each exposed through a simple get/set property.
 */
namespace MELVITIA.Housing.Core.PropertiesClass
{
    public class FloorInfo
    {
        /// <summary>
        /// 当前楼层
        /// </summary>
        string currentFloor;
        public string CurrentFloor
        {
            get { return currentFloor; }
            set { currentFloor = value; }
        }
        /// <summary>
        /// 总楼层
        /// </summary>
        string totalFloor;
        public string TotalFloor
        {
            get { return totalFloor; }
            set { totalFloor = value; }
        }
    }
}
