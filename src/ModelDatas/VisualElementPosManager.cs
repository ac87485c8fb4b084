/*
 * Singleton cache of device positions keyed by device id and persisted to an INI file. SetFileName
 * has to run first: it records the file and loads ids 1 to 30 into the dictionary, and SavePos
 * later updates both the cache and that same file.
 */
using System.Collections.Generic;
using XSpliteS.Model;

namespace XSpliteS.ModelDatas
{
    class VisualElementPosManager
    {
        private static VisualElementPosManager m_inst = new VisualElementPosManager();
        public static VisualElementPosManager GetInst()
        {
            return m_inst;
        }
        public bool SavePos(uint devId, Vec2 pos)
        {
            m_devPosition[devId] = pos;
            string sectName = devId.ToString();
            // Coordinates are stored as integers, so (12.7, -5.2) is written as 12 and -5 and
            // reloads as (12, -5).
            int iData = (int)pos.x;
            UtilityDll.WriteStringData(sectName, "PosX", iData.ToString(), m_fileName);
            iData = (int)pos.y;
            UtilityDll.WriteStringData(sectName, "PosY", iData.ToString(), m_fileName);
            return true;
        }
        public bool GetPos(uint devId, ref Vec2 pos)
        {
            // Only positions loaded or saved during this run are returned; pos is left untouched
            // when the id is unknown.
            if (m_devPosition.ContainsKey(devId))
            {
                pos = m_devPosition[devId];
                return true;
            }
            else
            {
                return false;
            }
        }
        public void SetFileName(string fileName)
        {
            m_fileName = fileName;
            // Only ids 1 to 30 are loaded; positions saved for higher ids are written to the file
            // but not read back here.
            for (uint devId = 1; devId <= 30; devId++)
            {
                string secName = devId.ToString();
                string sReadData = "";
                Vec2 pos = new Vec2();
                sReadData = UtilityDll.ReadIniData(secName, "PosX", "", m_fileName);
                // A device is cached only when both PosX and PosY are non-empty; a value that
                // fails to parse becomes 0, since TryParse writes 0 on failure.
                if (sReadData.Length > 0)
                {
                    double.TryParse(sReadData, out pos.x);
                    sReadData = UtilityDll.ReadIniData(secName, "PosY", "", m_fileName);
                    if (sReadData.Length > 0)
                    {
                        double.TryParse(sReadData, out pos.y);
                        m_devPosition[devId] = pos;
                    }
                }
            }
        }
        private string m_fileName;
        Dictionary<uint, Vec2> m_devPosition = new Dictionary<uint, Vec2>();
    }
}
