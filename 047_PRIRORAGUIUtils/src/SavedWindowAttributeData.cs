using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using PRIRORA.TalbeVik;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	///   This encapsulates the saved window attribute file on disk.
	///   It provides loading and saving of the data within and ensures data is valid if problems have occured
	///   on disk.
	/// </summary>
	public class SavedWindowAttributeData
	{
		#region Private Constants
		/// <summary>
		///   The current (=latest) file version this library is able to understand.
		/// </summary>
		private const int CurrentFileVersion = 2;

		#endregion Private Constants

		/// <summary>
		/// These zeros give the position used on reset; width and height come from SetDefaults.
		/// </summary>
		private const double FilePersistedDefaultHeight = 0.0;
		private const double FilePersistedDefaultWidth = 0.0;
		private const WindowStyle FilePersistedDefaultWindowStyle = WindowStyle.SingleBorderWindow;
		/// <summary>
		///   Memento class used to save the window attributes to disk as XML.
		/// </summary>
		public class WindowAttributesMemento : FileSerializableObject<WindowAttributesMemento>
		{
			#region Public Constructors

			/// <summary>
			///   Default no-args constructor.
			///   To support deserialisation.
			/// </summary>
			public WindowAttributesMemento()
			{
			}
			#endregion Public Constructors

			#region Public Properties

			/// <summary>
			///   Gets the File version of this memento data.
			/// </summary>
			public int FileVersion { get; set; }
			/// <summary>
			///   Gets the file persisted window style.
			/// </summary>
			public WindowStyle Style { get; set; }
			/// <summary>
			///   Gets the file persisted window state.
			/// </summary>
			public WindowState State { get; set; }
			/// <summary>
			///   Gets the file persisted window top.
			/// </summary>
			public double Top { get; set; }
			/// <summary>
			///   Gets the file persisted window left.
			/// </summary>
			public double Left { get; set; }
			/// <summary>
			///   Gets the file persisted window width.
			/// </summary>
			public double Width { get; set; }
			/// <summary>
			///   Gets the file persisted window height.
			/// </summary>
			public double Height { get; set; }

			#endregion Public Properties
		}

		#region Private Static Fields

		/// <summary>
		/// Only one instance may exist; the constructor asserts this and registers itself.
		/// </summary>
		private static SavedWindowAttributeData _instance;


        #endregion Private Static Fields
        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trace">The trace for errors reporting</param>
        /// <param name="systemStartSequencerId">System Start Sequence of associated Analysis window - to ensure multiple analysis windows appear in the same place</param>
        public SavedWindowAttributeData(SeverityTraceSource trace,string systemStartSequencerId)
		{
			// One instance per process, so only the first caller's sequencer id decides the file
			// name.
			PriroraAssert.Assert(_instance == null, "SavedWindowAttributeData already created, only 1 can be created");
			_trace = trace;
            // The sequencer id goes in front of the file name, so windows that share an id also
            // share a saved position.
            _fileName = Path.Combine(SystemFilePaths.ConfigFileDir,systemStartSequencerId + "SavedWindowAttributeData.xml");
			_instance = this;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		///   Gets the only instance of SavedWindowAttributeData available.
		/// </summary>
		public static SavedWindowAttributeData TheSavedWindowAttributeData
		{
			get
			{
				// Reading before construction asserts, then returns null.
				PriroraAssert.Assert(_instance != null, "It's only valid to call instance after it has been created.");
				return _instance;
			}
		}

		/// <summary>
		///   Gets the window state data from the file.
		/// </summary>
		public WindowState State { get; private set; }

		/// <summary>
		///   Gets the window style data from the file.
		/// </summary>
		public WindowStyle Style { get; private set; }

		/// <summary>
		///   Gets the window top data from the file.
		/// </summary>
		public double Top => _top;

		/// <summary>
		///   Gets the window left data from the file.
		/// </summary>
		public double Left => _left;

		/// <summary>
		///   Gets the window width data from the file.
		/// </summary>
		public double Width => _width;

		/// <summary>
		///   Gets the window height data from the file.
		/// </summary>
		public double Height => _height;
		#endregion Public Properties

		#region Public Methods

		/// <summary>
		///   Sets the defaults for the window to use if not overrided by file data.
		/// </summary>
		/// <param name="defaultHeight">
		///   The window default height.
		/// </param>
		/// <param name="defaultWidth">
		///   The window default width.
		/// </param>
		/// <param name="defaultState">
		///   The window default state.
		/// </param>
		public void SetDefaults(double defaultHeight, double defaultWidth, WindowState defaultState)
		{
			_defaultHeight = defaultHeight;
			_defaultWidth = defaultWidth;
			// Minimised is never kept as a default, so a window is not restored out of sight.
			_defaultState = defaultState == WindowState.Minimized ? WindowState.Normal : defaultState;
		}

		/// <summary>
		///   Loads the window attributes of the file into this instance.
		/// </summary>
		/// <returns>
		///   true if the data was loaded.
		///   false, if the file was not available, couldn't be found, or failed to parse.
		/// </returns>
		public bool LoadWindowAttributes()
		{
			// A missing file also returns false, leaving the current values unchanged.
			return LoadWindowAttributesCore() != null;
		}

		/// <summary>
		///   Saves the specified window attributes to file.
		/// </summary>
		/// <param name="top">
		///   The window top.
		/// </param>
		/// <param name="left">
		///   The window left.
		/// </param>
		/// <param name="width">
		///   The window width.
		/// </param>
		/// <param name="height">
		///   The window height.
		/// </param>
		/// <param name="state">
		///   The window state.
		/// </param>
		/// <param name="style">
		///   The window style.
		/// </param>
		public void SaveWindowAttributes(double top, double left, double width, double height, WindowState state, WindowStyle style)
		{
			// Minimised is saved as Normal, so a reload never opens the window minimised.
			state = state == WindowState.Minimized ? WindowState.Normal : state;

			// Saving identical values is skipped to avoid rewriting the file. The check runs
			// before the -32000 adjustment below.
			if (_top.Equals(top) && _left.Equals(left) && _width.Equals(width) && _height.Equals(height) &&
					State.Equals(state) && Style.Equals(style))
			{
				return;
			}

			// https://msdn.microsoft.com/en-us/library/system.windows.window.top.aspx
			if (top <= -32000 && left <= -32000)
			{
				// WPF reports about -32000 for both Top and Left while a window is minimised. Such
				// a position is saved as 0,0 so the window is not restored off screen.
				left = top = 0;
			}

			var memento = new WindowAttributesMemento
			{
				FileVersion = CurrentFileVersion,
				Top = top,
				Left = left,
				Width = width,
				Height = height,
				State = state,
				Style = style
			};
			SaveWindowAttributeCore(memento);
		}

		/// <summary>
		///   Resets to defaults.
		/// </summary>
		public void ResetToDefaults()
		{
			// Arguments are positional as (top, left, width, height). Both persisted defaults are
			// 0, so the top-left corner ends up at 0,0.
			SaveWindowAttributes(FilePersistedDefaultWidth, FilePersistedDefaultHeight, _defaultWidth, _defaultHeight, _defaultState, FilePersistedDefaultWindowStyle);
		}

		#endregion Public Methods
		#region Private Methods

		/// <summary>
		///   Loads the window attributes in the file.
		/// </summary>
		/// <returns>
		///   null on failure.
		///   This returned memento object is used to load the instance meber vars in this instance on success..
		/// </returns>
		private WindowAttributesMemento LoadWindowAttributesCore()
		{
			try
			{
				WindowAttributesMemento memento = null;
				if (File.Exists(_fileName))
				{
					// Any failure to read or parse the file is caught below and returns null,
					// leaving earlier fields partly updated only if the failure is past this line.
					memento = WindowAttributesMemento.DeserializeViaXmlSerializer(_fileName, null);

					_activeFileVersion = memento.FileVersion;
					_top = memento.Top;
					_left = memento.Left;
					_width = memento.Width;
					_height = memento.Height;
					State = memento.State;
					// File Version 1 had no saved window style.
					if (_activeFileVersion == 1)
					{
						Style = WindowStyle.SingleBorderWindow;
					}
					else
					{
						Style = memento.Style;
					}

				}
				else
				{
					_trace.TraceEvent(TraceEventType.Verbose, 0, "ConnectionNameMemento: the file path \"" + _fileName + "\" was not found");
				}
					
				return memento;
			}
			catch (Exception e)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"ConnectionNameMemento: failed to load from file {e}");
				return null;
			}
		}

		/// <summary>
		///   Saves the window attributes to file.
		/// </summary>
		/// <param name="memento">
		///   The memento.
		/// </param>
		private void SaveWindowAttributeCore(WindowAttributesMemento memento)
		{
			try
			{
				// Fields change only after a successful write, so a failed save keeps the old
				// in-memory values and the next equality check still compares against them.
				WindowAttributesMemento.SerializeViaXmlSerializer(memento, _fileName, null);

				_activeFileVersion = memento.FileVersion;
				_top = memento.Top;
				_left = memento.Left;
				_width = memento.Width;
				_height = memento.Height;
				State = memento.State;
				Style = memento.Style;
			}
			catch (Exception e)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"ConnectionNameMemento: failed to save the file {e}");
			}
		}
		#endregion Private Methods

		#region Private Fields

		/// <summary>
		///   The trace to use to report errors.
		/// </summary>
		private readonly SeverityTraceSource _trace;

		/// <summary>
		///   Stores the file version that has been loaded.
		/// </summary>
		private int _activeFileVersion;

		/// <summary>
		///   The file name to store window attributes to.
		/// </summary>
		private readonly string _fileName;
		
		/// <summary>
		///   The window height from the file.
		/// </summary>
		private double _height;
		
		/// <summary>
		///   The window left from the file.
		/// </summary>
		private double _left;
		
		/// <summary>
		///   The window top from the file.
		/// </summary>
		private double _top;
		
		/// <summary>
		///   The window width from the file.
		/// </summary>
		private double _width;
		#endregion Private Fields
		#region Default Properties for use when not persisted to disk
		
		/// <summary>
		///   The window default height.
		/// </summary>
		private double _defaultHeight;
		
		/// <summary>
		///   The window default width.
		/// </summary>
		private double _defaultWidth;
		
		/// <summary>
		///   The window default state.
		/// </summary>
		private WindowState _defaultState;

		#endregion #region Default Properties for use when not persisted to disk
	}
}
