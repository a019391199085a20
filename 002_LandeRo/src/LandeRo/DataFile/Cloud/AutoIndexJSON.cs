/*
 * One entry of a remote directory index; CloudArchiveClient reads name, type and size.
 */
namespace LandeRo.DataFile.Cloud
{
    public class AutoIndexJSON
    {
        public string name;
        public string type;
        public string mtime;
        public long size;
    }
}
