/*
 * One entry of the type filter: the type it stands for, its icon and label names, and whether it
 * is checked.
 */
using JalsaVexModel;

namespace JalsaVex.DesignModels
{
    public class FilterItem
    {
        public int Id { get; set; }

        public UAType Type { get; set; }

        public string ImageName { get; set; }

        public string TypeName { get; set; }

        public bool IsSelected { get; set; }
    }
}
