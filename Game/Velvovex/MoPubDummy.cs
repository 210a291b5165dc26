namespace Velvovex
{
    // The MoPub plug-in is installed.
    public static class MoPubDummy
    {
        public static bool HasMoPubPlugin
        {
            get { return true; }
        }
    }
}
