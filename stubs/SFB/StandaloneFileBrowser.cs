// Stand-in for the StandaloneFileBrowser package (SFB): there is no native file dialog here, so
// every dialog answers as if the player had cancelled it (no file chosen).
namespace SFB
{
    /// <summary>A named group of file extensions (without dots) that a dialog offers.</summary>
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Answers as a cancelled dialog: an empty list of paths.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return new string[0];
        }
    }
}
