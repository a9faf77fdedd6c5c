/*
 * A mutable bag of boolean development flags with a public parameterless constructor and public
 * read/write properties. GlobalSettingsFile loads and saves it through the FileSerializableObject
 * serialization helpers.
 */
namespace PRIRORA.UtilsLib
{
    public sealed class GlobalSettings : FileSerializableObject<GlobalSettings>
    {
        //----------
        // fields

        private bool _pretendOnAConsole;
        /// <summary>
        /// Every flag defaults to false, so a newly constructed instance has all options off until
        /// a setter or a loaded file changes them.
        /// </summary>
        private bool _showEmbeddedSetupMenus;
        private bool _connectToDsp;
        private bool _downloadDspCode;
        private bool _allowTaCoAutoConnectAsEngineer;

        //----------
        // ctor

        public GlobalSettings() { }

        //----------

        public bool PretendOnAConsole
        {
            get => _pretendOnAConsole;
            set => _pretendOnAConsole = value;
        }

        public bool ShowEmbeddedSetupMenus
        {
            get => _showEmbeddedSetupMenus;
            set => _showEmbeddedSetupMenus = value;
        }

        public bool ConnectToDsp
        {
            get => _connectToDsp;
            set => _connectToDsp = value;
        }

        public bool DownloadDspCode
        {
            get => _downloadDspCode;
            set => _downloadDspCode = value;
        }

        public bool AllowTaCoAutoConnectAsEngineer
        {
            get => _allowTaCoAutoConnectAsEngineer;
            set => _allowTaCoAutoConnectAsEngineer = value;
        }
    }
}
