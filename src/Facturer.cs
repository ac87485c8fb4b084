/*
 * Holds one manufacturer's numeric id, its name and its list of monitor models, which
 * MonitorUtility fills and writes back.
 */
using System.Collections.ObjectModel;

namespace XSpliteS
{
    public class Facturer
    {
        public int Id
        {
            set;
            get;
        }
        public string manufacturer
        {
            set;
            get;
        }
        public ObservableCollection<cls_monitors> modelList = new ObservableCollection<cls_monitors>();
    }
}
