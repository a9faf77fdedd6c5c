using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Provides an abstract base class for output-only assigner functions.
    /// </summary>
    public abstract class FunctionDictionaryRegistryTree : AssignerFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionDictionaryRegistryTree" /> class.
        /// </summary>
        /// <param name="id">The function id.</param>
        /// <param name="displayAs">The display style.</param>
        /// <param name="value">The initial value.</param>
        protected FunctionDictionaryRegistryTree(FunctionId id, DisplayAs displayAs, ValueEventArgs value = null) :
            base(id, displayAs, value, InputValidity.Mute, OutputValidity.ContentStop, DisplayUnits.SystemCindex,
                 LedColourType.AlwaysAmber, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionDictionaryRegistryTree" /> class.
        /// </summary>
        /// <param name="name">The natural name.</param>
        /// <param name="category">The category.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="displayAs">The display style.</param>
        /// <param name="value">The initial value.</param>
        protected FunctionDictionaryRegistryTree(string name, AssignerRegularity category, int instance, int channel, DisplayAs displayAs,
                                              ValueEventArgs value = null) :
            this(new FunctionId(name, category, instance, channel), displayAs, value)
        {
        }

        /// <summary>
        /// Provides a method in the event of receiving some data in. This method will never be called in this type of function.
        /// </summary>
        /// <param name="e">The value.</param>
        /// <exception cref="System.InvalidOperationException">Can not provide input to an OutputOnlyAssignerFunction</exception>
        protected override sealed void Input(ValueEventArgs e)
        {
            // Output-only functions never take input, so any call here is a usage error.
            throw new System.InvalidOperationException("Can not provide input to an OutputOnlyAssignerFunction");
        }

        /// <summary>
        /// The input validity of an output-only function cannot be changed.
        /// </summary>
        /// <param name="validity">The validity.</param>
        /// <param name="prepareAgain">if set to <c>true</c> [recall].</param>
        /// <returns>Always <c>false</c>.</returns>
        public override sealed bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            // Always refuses, so the input validity given in the constructor (Mute) can't be
            // changed later.
            return false;
        }
    }
}
