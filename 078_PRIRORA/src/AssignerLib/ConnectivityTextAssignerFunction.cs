/*
 * Provides a connectivity-text function, valid online for input and output, that can push strings
 * to displays and can optionally hand incoming text to a caller-supplied action.
 */
namespace PRIRORA.AssignerLib
    {
    using System;
    using NetworkTypes;

    public class ConnectivityTextAssignerFunction : AssignerFunction
        {
        private readonly Action<string> connectivityHandler;

        /// <summary>
        /// This constructor leaves connectivityHandler null, so a function built this way ignores
        /// all input.
        /// </summary>
        public ConnectivityTextAssignerFunction(string name,
                                                AssignerRegularity regularity,
                                                int regular, int index,
                                                ValueEventArgs initialValue)
            : base(name, regularity, regular, index, DisplayAs.ConnectivityText,
                   initialValue, InputValidity.Online, OutputValidity.Online) { }

        public ConnectivityTextAssignerFunction(string name,
                                                AssignerRegularity regularity,
                                                int regular, int index,
                                                ValueEventArgs initialValue,
                                                Action<string> connectivityAction) : this(name, regularity, regular, index,
                                      initialValue)
            {
            connectivityHandler = connectivityAction;
            }

        public void SendValue(string textValue) {
            // Wraps the string in a TextValueEventArgs before handing it to the inherited
            // SendToDisplays.
            SendToDisplays(new TextValueEventArgs(textValue));
            }

        protected internal override void Input(ValueEventArgs e) {
            // Only TextValueEventArgs are handled here; other argument types are ignored, and the
            // action receives just the TxtValue string.
            if(e is TextValueEventArgs && connectivityHandler != null) {
                connectivityHandler((e as TextValueEventArgs).TxtValue);
                }
            }
        }
    }
