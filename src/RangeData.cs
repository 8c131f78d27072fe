/*
 * Holds a named numeric range, given as a lower and an upper bound plus a width, in public fields
 * that either of two constructors fills.
 */
using System.Windows.Forms;
using System.Drawing.Printing;

namespace CS_Loads_On_Drawings_DR006
{
    public class RangeData
    {
        public string nameAttribute;
        public double min;
        public double max;
        public double width;
          
        /// <summary>
        /// When only the bounds are given, width is set to 0.0.
        /// </summary>
        public RangeData(string name, double minimum, double maximum)
        {
            nameAttribute = name;
            min = minimum;
            max = maximum;
            width = 0.0;
        }
        public RangeData(string name, double minimum, double maximum, double wid)
        {
            nameAttribute = name;
            min = minimum;
            max = maximum;
            width = wid;
        }
    }
       
}
