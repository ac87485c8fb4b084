/*
 * Holds the shared list of display timings read from an INI file and keeps that file in step as
 * user entries are added or removed. LoadIniFile must run first, because it records the file that
 * every later write goes to. AddResolution and RemoveResolution keep each entry's Id equal to its
 * list index and rewrite the count key, so the sections stay numbered 0 to count-1. Lookups hand
 * out copies, so callers can edit a result without changing the list. PIXEL_INFO also converts to
 * and from the device's SMART_RESOLUTIONEX.
 */
using System;
using System.Collections.ObjectModel;

namespace XSpliteS.Model
{
    /// <summary>
    /// 标准分辨率表, read from Data\StandResolution.ini: [setting] count=N, then one section [i]
    /// per resolution (i = 0..N-1) whose keys are named as PIXEL_INFO's fields. An entry's Id is
    /// its position. User-defined entries (UserDefined=1) come after the standard ones.
    /// </summary>
    public class ResolutionFile
    {
        public class PIXEL_INFO
        {
            private string m_name = null;
            public int Id { get; set; }
            public string Name
            {
                // With no stored name the label is derived from the timing: DE_LENGTH 1920,
                // DE_HEIGHT 1080 and RefreshRate 60 give "1920X1080@60Hz". Setting null restores
                // the derived form.
                get { return m_name ?? string.Format("{0}X{1}@{2}Hz", DE_LENGTH, DE_HEIGHT, RefreshRate); }
                set { m_name = value; }
            }
            public bool UserDefined { get; set; }

            public int DE_LENGTH;       ///< active pixels per line
            public int DE_HEIGHT;       ///< active lines
            public int PIXELREATE;      ///< horizontal total
            public int LINERATE;        ///< vertical total
            public int H_FrontPorch;
            public int V_FrontPorch;
            public int HSYNCWIDTH;
            public int VSYNCWIDTH;
            public int HPOLARITY;       ///< 0 negative, 1 positive
            public int VPOLARITY;
            public int RefreshRate;

            public PIXEL_INFO Copy()
            {
                // Every field is a number, a bool or a string, so this shallow copy shares nothing
                // the caller could change.
                return (PIXEL_INFO)MemberwiseClone();
            }

            /// <summary>
            /// Takes the device's timing; Id becomes the list entry of that active size, or -1.
            /// </summary>
            public void Transmit(SMART_RESOLUTIONEX res)
            {
                DE_LENGTH = res.act_hsize;
                DE_HEIGHT = res.act_vsize;
                PIXELREATE = res.total_hsize;
                LINERATE = res.total_vsize;
                H_FrontPorch = res.h_frontporch;
                V_FrontPorch = res.v_frontporch;
                HSYNCWIDTH = res.hsync_width;
                VSYNCWIDTH = res.vsync_width;
                HPOLARITY = res.h_polarity;
                VPOLARITY = res.v_polarity;
                RefreshRate = res.refresh_rate;
                PIXEL_INFO entry = null;
                // Only the active size is matched, so two entries of the same size but different
                // rates both resolve to the first of them.
                Id = ResolutionFile.GetInst().GetResolutionById(DE_LENGTH, DE_HEIGHT, ref entry) ? entry.Id : -1;
                // The stored name is dropped so Name follows the timing just taken.
                m_name = null;
            }

            /// <summary>
            /// The device's form of this timing.
            /// </summary>
            public SMART_RESOLUTIONEX ToResolution()
            {
                SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
                res.act_hsize = DE_LENGTH;
                res.act_vsize = DE_HEIGHT;
                res.total_hsize = PIXELREATE;
                res.total_vsize = LINERATE;
                res.h_frontporch = H_FrontPorch;
                res.v_frontporch = V_FrontPorch;
                res.hsync_width = HSYNCWIDTH;
                res.vsync_width = VSYNCWIDTH;
                res.h_polarity = HPOLARITY;
                res.v_polarity = VPOLARITY;
                res.refresh_rate = RefreshRate;
                return res;
            }
        }

        private static ResolutionFile m_inst = new ResolutionFile();
        private ObservableCollection<PIXEL_INFO> m_resolutionList = new ObservableCollection<PIXEL_INFO>();
        private string m_fileName = "";

        public static ResolutionFile GetInst()
        {
            return m_inst;
        }

        private static int ReadInt(string section, string key, string file)
        {
            int value = 0;
            // A missing or non-numeric value reads as 0, so a file without a count yields an empty
            // list.
            int.TryParse(UtilityDll.ReadIniData(section, key, "0", file), out value);
            return value;
        }

        /// <summary>
        /// A missing file gives an empty list.
        /// </summary>
        public void LoadIniFile(string fileName)
        {
            m_fileName = fileName;
            m_resolutionList.Clear();
            int count = ReadInt("setting", "count", fileName);
            for (int i = 0; i < count; i++)
            {
                string sec = i.ToString();
                PIXEL_INFO pixel = new PIXEL_INFO();
                pixel.Id = i;
                pixel.DE_LENGTH = ReadInt(sec, "DE_LENGTH", fileName);
                pixel.DE_HEIGHT = ReadInt(sec, "DE_HEIGHT", fileName);
                pixel.PIXELREATE = ReadInt(sec, "PIXELREATE", fileName);
                pixel.LINERATE = ReadInt(sec, "LINERATE", fileName);
                pixel.H_FrontPorch = ReadInt(sec, "H_FrontPorch", fileName);
                pixel.V_FrontPorch = ReadInt(sec, "V_FrontPorch", fileName);
                pixel.HSYNCWIDTH = ReadInt(sec, "HSYNCWIDTH", fileName);
                pixel.VSYNCWIDTH = ReadInt(sec, "VSYNCWIDTH", fileName);
                pixel.HPOLARITY = ReadInt(sec, "HPOLARITY", fileName);
                pixel.VPOLARITY = ReadInt(sec, "VPOLARITY", fileName);
                pixel.RefreshRate = ReadInt(sec, "RefreshRate", fileName);
                // Any nonzero value counts as user-defined.
                pixel.UserDefined = ReadInt(sec, "UserDefined", fileName) != 0;
                string name = UtilityDll.ReadIniData(sec, "Name", "", fileName);
                // An empty name leaves the name unset, so Name stays derived from the timing.
                if (name.Length > 0)
                {
                    pixel.Name = name;
                }
                m_resolutionList.Add(pixel);
            }
        }

        private void WriteEntry(PIXEL_INFO pixel)
        {
            // The section name is the Id, so each Id must equal its list index or writes land in
            // the wrong section. When the name is unset, the derived label is written, and it then
            // loads back as a fixed name.
            string sec = pixel.Id.ToString();
            UtilityDll.WriteStringData(sec, "Name", pixel.Name, m_fileName);
            UtilityDll.WriteStringData(sec, "DE_LENGTH", pixel.DE_LENGTH.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "DE_HEIGHT", pixel.DE_HEIGHT.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "PIXELREATE", pixel.PIXELREATE.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "LINERATE", pixel.LINERATE.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "H_FrontPorch", pixel.H_FrontPorch.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "V_FrontPorch", pixel.V_FrontPorch.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "HSYNCWIDTH", pixel.HSYNCWIDTH.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "VSYNCWIDTH", pixel.VSYNCWIDTH.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "HPOLARITY", pixel.HPOLARITY.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "VPOLARITY", pixel.VPOLARITY.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "RefreshRate", pixel.RefreshRate.ToString(), m_fileName);
            UtilityDll.WriteStringData(sec, "UserDefined", pixel.UserDefined ? "1" : "0", m_fileName);
        }

        /// <summary>
        /// Adds a user-defined resolution at the end of the list and of the file.
        /// </summary>
        public PIXEL_INFO AddResolution(PIXEL_INFO pixel)
        {
            // The caller's object is copied, and Id takes the current count so the entry goes at
            // the end of both the list and the file.
            PIXEL_INFO entry = pixel.Copy();
            entry.Id = m_resolutionList.Count;
            entry.UserDefined = true;
            m_resolutionList.Add(entry);
            WriteEntry(entry);
            // The count is written after the entry's section, so the file never counts a section
            // that has not been written yet.
            UtilityDll.WriteStringData("setting", "count", m_resolutionList.Count.ToString(), m_fileName);
            return entry;
        }

        /// <summary>
        /// Removes a user-defined resolution; the entries after it move up one place. Standard
        /// entries stay.
        /// </summary>
        public bool RemoveResolution(int id)
        {
            // Standard entries have UserDefined false and are refused, as are out-of-range ids.
            if (id < 0 || id >= m_resolutionList.Count || !m_resolutionList[id].UserDefined)
            {
                return false;
            }
            m_resolutionList.RemoveAt(id);
            // Every later entry is renumbered and rewritten. Removing id 5 from 8 entries moves
            // entries 6 and 7 to sections 5 and 6. Section 7 stays in the file but lies beyond the
            // new count of 7, so it is never read.
            for (int i = id; i < m_resolutionList.Count; i++)
            {
                m_resolutionList[i].Id = i;
                WriteEntry(m_resolutionList[i]);
            }
            UtilityDll.WriteStringData("setting", "count", m_resolutionList.Count.ToString(), m_fileName);
            return true;
        }

        public ObservableCollection<PIXEL_INFO> GetResolutionList()
        {
            return m_resolutionList;
        }

        /// <summary>
        /// Hands out a copy of entry id; false when id is out of range.
        /// </summary>
        public bool GetResolutionById(int id, ref PIXEL_INFO pixel)
        {
            if (id < 0 || id >= m_resolutionList.Count)
            {
                return false;
            }
            // The copy lets the caller edit the result freely.
            pixel = m_resolutionList[id].Copy();
            return true;
        }

        /// <summary>
        /// Hands out a copy of the first entry of that active size.
        /// </summary>
        public bool GetResolutionById(int width, int height, ref PIXEL_INFO pixel)
        {
            // List order decides the match, so the lowest Id of that size wins.
            foreach (PIXEL_INFO entry in m_resolutionList)
            {
                if (entry.DE_LENGTH == width && entry.DE_HEIGHT == height)
                {
                    pixel = entry.Copy();
                    return true;
                }
            }
            return false;
        }
    }
}
