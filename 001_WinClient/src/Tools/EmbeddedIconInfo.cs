/*
 * Pairs an icon file name with the index of one icon inside that file.
 */
namespace WinClient.Tools
{
    public struct EmbeddedIconInfo
    {
        public string FileName;
        public int IconIndex;
    }
}
