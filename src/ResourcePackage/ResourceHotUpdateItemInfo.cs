using System.Collections;

namespace ResourcePackage
{
    /// <summary>
    /// One file of a hot-update manifest: its name (its path under the hot-update root, with '/')
    /// and the MD5 of its content.
    /// </summary>
    public class ResourceHotUpdateItemInfo
    {
        public string Name;
        public string MD5;

        public ResourceHotUpdateItemInfo(Hashtable ht)
        {
            if (ht == null) return;
            Name = ht["Name"] as string;
            MD5 = ht["MD5"] as string;
        }

        public Hashtable ToHash()
        {
            Hashtable ht = new Hashtable();
            ht.Add("Name", Name);
            ht.Add("MD5", MD5);
            return ht;
        }
    }
}
