/*
 * Keeps a shared, observable list of the language files in one folder, one item per file name
 * without its extension, and maps a language's name to its position in that list and back.
 * LoadLanguageFile must run first; until then getIndexByName gives -1 and LanguageNameById gives
 * an empty string. The positions are only stable because the list is sorted, so an index saved
 * against one load is matched to the same name on the next.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace XSpliteS.Model
{
    /// <summary>
    /// 语言文件管理: the *.txt files of Data\Language, one language each, named by the file name
    /// without ".txt" (the name kept in global.ini [setting] lang).
    /// </summary>
    public class LanguageFileMangr
    {
        public class LanguageFileItem
        {
            public string Name { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Built once when the class is first used, so every caller shares the one list.
        /// </summary>
        private static LanguageFileMangr m_inst = new LanguageFileMangr();
        public ObservableCollection<LanguageFileItem> m_vLanguageFilelist = new ObservableCollection<LanguageFileItem>();

        public static LanguageFileMangr GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// Lists the folder's language files; an absent folder gives none.
        /// </summary>
        public void LoadLanguageFile(string dir)
        {
            // Cleared first so a reload replaces the list instead of appending to it, and a
            // missing folder leaves it empty.
            m_vLanguageFilelist.Clear();
            // Backslashes become the platform separator, so a path written as Data\Language also
            // works where '/' separates folders.
            dir = dir.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(dir))
            {
                return;
            }
            string[] files = Directory.GetFiles(dir, "*.txt");
            // Directory.GetFiles does not promise any order, so the names are sorted: "english"
            // and "Chinese" always come out as Chinese at 0 and english at 1.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                LanguageFileItem item = new LanguageFileItem();
                item.Name = Path.GetFileNameWithoutExtension(file);
                m_vLanguageFilelist.Add(item);
            }
        }

        public int getIndexByName(string name)
        {
            for (int i = 0; i < m_vLanguageFilelist.Count; i++)
            {
                // Case-insensitive, like the sort, so "English" finds the item "english".
                if (string.Equals(m_vLanguageFilelist[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public string LanguageNameById(int id)
        {
            // An out-of-range id, such as -1 from getIndexByName, gives an empty string instead of
            // throwing.
            if (id < 0 || id >= m_vLanguageFilelist.Count)
            {
                return "";
            }
            return m_vLanguageFilelist[id].Name;
        }
    }
}
