/*
 * Extends the dual-pane browser for show files and ties it to a templates view model. Template
 * mode changes raised by Templates set or clear an edit inhibitor, switch edit mode and enable or
 * disable the disk browsers of the two panes. Changes to the left pane's directory contents keep
 * the save-as validation rule pointed at that pane's current directory and contents.
 */
using System;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class ShowfilesFileBrowserViewModel : DualPaneFileBrowserViewModel
    {
        /// <summary>
        /// Both template handlers pass this same key, so they set or clear one shared inhibitor
        /// entry.
        /// </summary>
        private const string TemplateModeActiveInvalidEditToken = "Template Mode active";

        /// <summary>
        /// Checks save-as names against the ".show" suffix; its parent directory and contents are
        /// filled in from the left pane.
        /// </summary>
        private readonly SaveFileValidationRule _saveAsValidationRule = new SaveFileValidationRule
        {
            SaveFileSuffix = ".show",
        };

        public ShowfilesFileBrowserViewModel(IFileSystemCommandHandler cmdHandler, TemplatesViewModel templates, FsNodeViewModelCreator nodeCreator, string extraInvalidPathNameChars)
            : base(cmdHandler, nodeCreator, extraInvalidPathNameChars, null, true, "Showfiles")
        {
            AddChildren(Templates = templates);
            Templates.LoadTemplatesModeActiveChanged += HandleTemplateLoadModeChanged;
            Templates.ManageTemplatesModeActiveChanged += HandleTemplateEditModeChanged;

            LeftFileBrowser.CurrentDirContentsChanged += HandleLhsDirContentsChanged;
        }

        private void HandleLhsDirContentsChanged(object sender, EventArgs e)
        {
            // Uses the unfiltered contents rather than the displayed list.
            SaveAsValidationRule.ParentDirContents = LeftFileBrowser.CurrentUnfilteredDirContents;
            SaveAsValidationRule.ParentDirectory = LeftFileBrowser.CurrentDirectoryNode;
        }

        public TemplatesViewModel Templates { get; private set; }

        public SaveFileValidationRule SaveAsValidationRule
        {
            get
            {
                return _saveAsValidationRule;
            }
        }

        private void HandleTemplateEditModeChanged(object sender, EventArgs e)
        {
            // Edits are inhibited while any template mode is active, not only manage mode.
            SetEditInhibitorToken(TemplateModeActiveInvalidEditToken, !Templates.NoTemplatesModeActive);

            EditModeEnabled = Templates.ManageUserTemplatesModeActive;

            RightFileBrowser.SetDiskBrowserEnabled(!Templates.ManageUserTemplatesModeActive);
        }

        private void HandleTemplateLoadModeChanged(object sender, EventArgs e)
        {
            SetEditInhibitorToken(TemplateModeActiveInvalidEditToken, !Templates.NoTemplatesModeActive);

            // Only the two load modes count here; while either is active the left pane cannot
            // change disk or create folders.
            bool templatesModeActive = Templates.LoadSystemTemplatesModeActive || Templates.LoadUserTemplatesModeActive;

            LeftFileBrowser.SetDiskBrowserEnabled(!templatesModeActive);
            LeftFileBrowser.NewDirectory.Enabled = !templatesModeActive;
        }
    }
}
