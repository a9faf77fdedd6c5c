/*
 * Tracks the highlighted file-system node and derives from it whether notes may be edited and
 * which metadata to show. SetHighlightedItem and SetEditDisabled both lead into UpdateEnables,
 * which recomputes NotesEditable and HiglightedItemMetadata from the node and the edit-disabled
 * flag. The metadata setter raises PropertyChanged and then HighlightedItemChanged, but only when
 * the value differs. The set-notes command comes from the caller and is exposed as given.
 */
using System;
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class FileNotesAndMetadataViewModel : ViewModel
    {
        #region Private Members

        private bool _notesEditable;
        /// <summary>
        /// Changed only through SetEditDisabled; when true it forces NotesEditable to false
        /// whatever node is highlighted.
        /// </summary>
        private bool _editDisabled;

        private FileSystemNodeViewModel _currentHighlightedNode;
        private FsNodeMetadataViewModel _higlightedItemMetadata;

        /// <summary>
        /// Backing delegate for HighlightedItemChanged, updated only through compare-exchange loops
        /// so handlers added or removed from several threads are not lost.
        /// </summary>
        private EventHandler _highlightedItemChanged;

        private readonly ICommand _setNotesCommand;

        public event EventHandler HighlightedItemChanged
        {
            add
            {
                EventHandler handler = _highlightedItemChanged;
                EventHandler expectedHandler;
                do
                {
                    expectedHandler = handler;
                    EventHandler newValue = (EventHandler)Delegate.Combine(expectedHandler, value);
                    // If another thread replaced the delegate after it was read, CompareExchange
                    // returns that newer value and the loop combines onto it again.
                    handler = System.Threading.Interlocked.CompareExchange(ref _highlightedItemChanged, newValue, expectedHandler);
                } while ((object)handler != (object)expectedHandler);
            }

            remove
            {
                EventHandler handler = _highlightedItemChanged;
                EventHandler expectedHandler;
                do
                {
                    expectedHandler = handler;
                    EventHandler newValue = (EventHandler)Delegate.Remove(expectedHandler, value);
                    // Same retry loop as add, removing the handler from whatever delegate is
                    // current.
                    handler = System.Threading.Interlocked.CompareExchange(ref _highlightedItemChanged, newValue, expectedHandler);
                } while ((object)handler != (object)expectedHandler);
            }
        }

        #endregion

        #region Constructor

        public FileNotesAndMetadataViewModel(ICommand setNotes)
        {
            // No node is set yet, so NotesEditable stays false and the metadata starts as a new
            // empty FsNodeMetadataViewModel.
            UpdateEnables();
            _setNotesCommand = setNotes;
        }

        #endregion

        #region Public Properties

        public ICommand SetNotesCommand
        {
            get { return _setNotesCommand; }
        }

        public bool NotesEditable
        {
            get
            {
                return _notesEditable;
            }
            private set
            {
                // Skips notification when unchanged, so bindings refresh only on real transitions.
                if (_notesEditable == value)
                {
                    return;
                }
                _notesEditable = value;
                OnPropertyChanged();
            }
        }

        public FileSystemNodeViewModel CurrentHighlightedNode
        {
            get
            {
                return _currentHighlightedNode;
            }
            // No equality check: assigning the same node still recomputes enables and raises
            // PropertyChanged.
            private set
            {
                _currentHighlightedNode = value;
                UpdateEnables();
                OnPropertyChanged();
            }
        }

        public FsNodeMetadataViewModel HiglightedItemMetadata
        {
            get
            {
                return _higlightedItemMetadata;
            }
            private set
            {
                if (_higlightedItemMetadata == value)
                {
                    return;
                }
                _higlightedItemMetadata = value;
                // PropertyChanged is raised before HighlightedItemChanged, so event handlers read
                // the new metadata.
                OnPropertyChanged();
                RaiseHighlightedItemChanged();
            }
        }

        #endregion

        #region Public Methods

        public void SetEditDisabled(bool disabled)
        {
            _editDisabled = disabled;
            UpdateEnables();
        }

        /// <summary>
        /// Passing null clears the highlight: notes become non-editable and empty metadata is
        /// shown.
        /// </summary>
        public void SetHighlightedItem(FileSystemNodeViewModel nodeVm)
        {
            CurrentHighlightedNode = nodeVm;
            UpdateEnables();
        }

        #endregion

        private void UpdateEnables()
        {
            // A writable file with edits allowed gives true; a directory, a read-only file, a null
            // node or SetEditDisabled(true) each give false.
            NotesEditable = !_editDisabled && _currentHighlightedNode != null && _currentHighlightedNode.IsFile && !_currentHighlightedNode.IsReadOnly;

            HiglightedItemMetadata = _currentHighlightedNode == null ? new FsNodeMetadataViewModel() : _currentHighlightedNode.Metadata;
        }

        private void RaiseHighlightedItemChanged()
        {
            // The null-conditional call means nothing happens when there are no subscribers.
            _highlightedItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
