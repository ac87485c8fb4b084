/*
 * Always returns Units.Millimetres as the measurement unit.
 */
namespace XSpliteS.Model
{
    public class nativeInterface
    {
        public static Units getMeasurementUnits()
        {
            return Units.Millimetres;
        }
    }
}
