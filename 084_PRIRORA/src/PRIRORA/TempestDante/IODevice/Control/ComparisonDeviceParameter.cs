using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    ///     A read-only boolean device parameter whose value is the result of comparing two objects.
    ///     The result, true or false, is passed to the network server as the Value of the comparison.
    /// </summary>
    public sealed class ComparisonDeviceParameter : BoolDeviceParameter
    {
        /// <summary>
        ///     The function used to compare <see cref="firstObject"/> and <see cref="secondObject"/>, if set.
        /// </summary>
        private Func<object, object, bool> comparisonFunction;

        /// <summary>
        ///     The first object of the comparison.
        /// </summary>
        private object firstObject;

        /// <summary>
        ///     The second object of the comparison.
        /// </summary>
        private object secondObject;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ComparisonDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">The context of construction.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="context"/> is <see langword="null"/>.
        /// </exception>
        public ComparisonDeviceParameter(ParameterContext context)
            : base(context)
        {
            // Name is taken from the context after the base constructor runs, so a null context is
            // rejected in the base before this line dereferences it.
            Name = context.Name;
        }

        /// <summary>
        ///     Sets the comparison function used to compare <see cref="firstObject"/> and <see cref="secondObject"/>.
        ///     The value returned from this function is the result of the comparison.
        /// </summary>
        /// <param name="function">A function that compares two objects and returns the result.</param>
        public void SetComparisonFunction(Func<object, object, bool> function)
        {
            // Passing null restores reference-equality comparison. Setting the function does not
            // refresh the value; the new result is seen on the next SetObjectOne, SetObjectTwo or
            // native-value read.
            comparisonFunction = function;
        }

        /// <summary>
        ///     Stores the first object of the comparison and refreshes the value.
        /// </summary>
        /// <param name="object1">The value of the object1 parameter.</param>
        public void SetObjectOne(object object1)
        {
            firstObject = object1;
            // Refreshing after each store means a pair update made with two calls passes through
            // an intermediate result that compares the new first object against the old second.
            RefreshValue();
        }

        /// <summary>
        ///     Stores the second object of the comparison and refreshes the value.
        /// </summary>
        /// <param name="object2">The value of the object2 parameter.</param>
        public void SetObjectTwo(object object2)
        {
            secondObject = object2;
            RefreshValue();
        }

        /// <inheritdoc />
        public override bool CanSetValueInHost => false;

        /// <inheritdoc />
        protected override bool SetValueInHost(bool formattedValue)
        {
            //
            // This device parameter has no values that ever get pushed to the host.
            //
            return false;
        }

        /// <inheritdoc/>
        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            if (comparisonFunction != null)
            {
                // The function receives the objects as stored, including null, so it must handle
                // null arguments itself.
                nativeValue = comparisonFunction(firstObject, secondObject);
            }
            else
            {
                // If not specified, check for equal instances.
                nativeValue = firstObject == secondObject;
            }
            // Always reports success, because the value is computed locally and never read from
            // the device.
            return true;
        }
    }
}
