/*
 * Holds an id, a name and two string channel values, with no behaviour.
 */
namespace XSpliteS
{
    public class SmartDevice
    {
        public int Id;
        public string name;
        public string channel0;
        public string channel1;
    }
}
