/*
 * Plain model value holders: an empty class, plus two structs that pair doubles with either a
 * label or an unsigned colour.
 */
using System;

namespace XSpliteS.Model {

internal class timing
{
        public timing() { 
        }
}
}

namespace XSpliteS.Model
{
    public struct divisions
    {
       public double dim;
       public string value;

       public divisions(double dim, string value)
        {
            this.dim = dim;
            this.value = value;
        }
    } ;
}

namespace XSpliteS.Model
{
    /// <summary>
    /// Fields are public and mutable, and because this is a struct, every assignment copies all
    /// three fields.
    /// </summary>
    public struct divisions3
    {
       public double dim1;
       public double dim2;
       public UInt32 color;

       public divisions3(double dim1, double dim2, UInt32 color)
        {
            this.dim1 = dim1;
            this.dim2 = dim2;
            this.color = color;
        }
    } ;
}
