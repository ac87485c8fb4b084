/*
 * Keeps one shared, observable list of media sources that setPath rebuilds from a single folder.
 * The list starts with a "None" entry of ID 0, followed by the folder's files whose extension is
 * in gui's video or image list, in case-insensitive name order. Each entry's ID is its list
 * position. getMediaList returns the same instance every time, so anything bound to it sees
 * setPath's Clear and Adds as change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace XSpliteS.Model
{
    public class MediaItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string AbsPath { get; set; }
        public SMK_MediaType MediaType { get; set; }
    }

    /// <summary>
    /// 媒体源列表: "None" first, then the video and image files of the Media folder.
    /// </summary>
    public class MediaCollection
    {
        private static MediaCollection m_inst = new MediaCollection();
        private ObservableCollection<MediaItem> m_mediaList = new ObservableCollection<MediaItem>();
        private string m_path = "";

        public static MediaCollection GetInst()
        {
            return m_inst;
        }

        private static bool HasExtension(string file, string[] extensions)
        {
            // The dot is stripped, so "clip.MP4" yields "MP4"; list entries written with a leading
            // dot would never match.
            string ext = Path.GetExtension(file).TrimStart('.');
            foreach (string one in extensions)
            {
                if (string.Equals(one, ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public void setPath(string path)
        {
            // Backslashes become the platform separator, so a path written with '\\' still
            // resolves where the separator differs.
            m_path = path.Replace('\\', Path.DirectorySeparatorChar);
            m_mediaList.Clear();
            // "None" is added before the existence check, so a missing folder still yields a
            // one-entry list.
            m_mediaList.Add(new MediaItem() { ID = 0, Name = "None", AbsPath = "", MediaType = SMK_MediaType.MediaType_None });
            if (!Directory.Exists(m_path))
            {
                return;
            }
            string[] files = Directory.GetFiles(m_path);
            // Directory.GetFiles guarantees no order, so sorting keeps IDs stable across reloads
            // of the same folder.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                SMK_MediaType type = SMK_MediaType.MediaType_None;
                // Video is tested first, so an extension found in both lists counts as video.
                if (HasExtension(file, gui.VideoExtensions))
                {
                    type = SMK_MediaType.MediaType_Video;
                }
                else if (HasExtension(file, gui.ImageExtensions))
                {
                    type = SMK_MediaType.MediaType_PIC;
                }
                if (type != SMK_MediaType.MediaType_None)
                {
                    // ID is the count before the Add, so matches get 1, 2, 3 and so on; skipped
                    // files leave no gaps.
                    m_mediaList.Add(new MediaItem() { ID = m_mediaList.Count, Name = Path.GetFileName(file), AbsPath = Path.GetFullPath(file), MediaType = type });
                }
            }
        }

        public ObservableCollection<MediaItem> getMediaList()
        {
            return m_mediaList;
        }
    }
}
