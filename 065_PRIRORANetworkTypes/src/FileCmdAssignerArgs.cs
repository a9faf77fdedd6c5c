/*
 * Carries a file command and its arguments as event data that both protobuf-net and the
 * DataContract serializer can write, since every stored value has a ProtoMember number and a
 * DataMember attribute. Each constructor fills only the fields its parameters cover and leaves the
 * rest at their defaults. Where a field is a list and a constructor takes a single string, that
 * string is wrapped in a one-element list. The read-only properties hand out these fields, and
 * ToDisplayString flattens them into one line.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;
using Utils;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The ProtoMember numbers 1 to 6 identify each value on the wire, so renumbering them breaks
    /// exchange with peers built against the current numbering.
    /// </summary>
    [ProtoContract, DataContract]
    public class FileCmdAssignerArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private readonly FileCommand m_fileCommand;

        [ProtoMember(2), DataMember]
        private readonly List<string> m_firstArgument;

        [ProtoMember(3), DataMember]
        private readonly string m_secondArgument;

        [ProtoMember(4), DataMember]
        private readonly List<string> m_thirdArgument;

        /// <summary>
        /// Holds no flags (value 0) unless the constructor that takes attributes is used.
        /// </summary>
        [DataMember, ProtoMember(5)]
        private readonly FileAttributes m_attributes;

        #region Constructors

        /// <summary>
        /// Both argument lists stay null here, so FirstArgument and ThirdArgument return null
        /// rather than an empty list.
        /// </summary>
        public FileCmdAssignerArgs(FileCommand cmd)
        {
            m_fileCommand = cmd;
        }

        public FileCmdAssignerArgs(FileCommand cmd, string firstArg)
        {
            m_fileCommand = cmd;
            m_firstArgument = new List<string> { firstArg };
        }

        public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg)
        {
            m_fileCommand = cmd;
            // Stores the caller's list itself, so later changes to that list show through
            // FirstArgument.
            m_firstArgument = firstArg;
        }

        public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, FileAttributes attributes)
        {
            m_fileCommand = cmd;
            m_firstArgument = firstArg;
            m_attributes = attributes;
        }

        public FileCmdAssignerArgs(FileCommand cmd, string firstArg, string secondArg)
        {
            m_fileCommand = cmd;
            m_firstArgument = new List<string> { firstArg };
            m_secondArgument = secondArg;
        }

        public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg)
        {
            m_fileCommand = cmd;
            m_firstArgument = firstArg;
            m_secondArgument = secondArg;
        }

        public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg, string thirdArg)
        {
            m_fileCommand = cmd;
            m_firstArgument = firstArg;
            m_secondArgument = secondArg;
            m_thirdArgument = new List<string> { thirdArg };
        }

        public FileCmdAssignerArgs(FileCommand cmd, List<string> firstArg, string secondArg, List<string> thirdArg)
        {
            m_fileCommand = cmd;
            m_firstArgument = firstArg;
            m_secondArgument = secondArg;
            m_thirdArgument = thirdArg;
        }

        /// <summary>
        /// Unlike the other constructors, this one creates both lists as empty instances; the
        /// command keeps the enum's default value and SecondArgument stays null.
        /// </summary>
        public FileCmdAssignerArgs()
        {
            m_firstArgument = new List<string>();
            m_thirdArgument = new List<string>();
        }

        #endregion Constructors

        #region Public properties

        public FileCommand FileCmd
        {
            get { return m_fileCommand; }
        }

        public List<string> FirstArgument
        {
            get { return m_firstArgument; }
        }

        public string SecondArgument
        {
            get { return m_secondArgument; }
        }

        public List<string> ThirdArgument
        {
            get { return m_thirdArgument; }
        }

        public FileAttributes Attributes
        {
            get { return m_attributes; }
        }

        /// <summary>
        /// Gets or sets the type of the browser pane in which the FileCmdAssigner event is triggered.
        /// </summary>
        /// <value>The type of the pane.</value>
        [DataMember, ProtoMember(6)]
        public BrowserPaneType PaneType { get; set; }

        #endregion Public properties

        #region Public methods

        public override string ToDisplayString()
        {
            // Null lists print as nothing and a null second argument concatenates as an empty
            // string; for example a first list of a and b with no other arguments gives "Cmd=
            // <cmd>: arg1=a,b: arg2=: arg3=".
            return "Cmd= " + m_fileCommand + ": arg1=" + (m_firstArgument != null ? string.Join(",", m_firstArgument.ToArray()) : "") + ": arg2=" + m_secondArgument + ": arg3=" + (m_thirdArgument != null ? string.Join(",", m_thirdArgument.ToArray()) : "");
        }

        #endregion Public methods
    }
}
