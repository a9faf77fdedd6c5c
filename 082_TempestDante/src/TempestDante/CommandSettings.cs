/*
 * Takes a string list, looks up more strings for its first entry through the supplied function,
 * and sends the first entry followed by those results to the displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class CommandSettings : AssignerFunction
    {
        public CommandSettings(Func<string, IEnumerable<string>> packagePath) :
            base("DanteSubscriptionsFunction", AssignerRegularity.ContinuousValueBased, 0, 0, DisplayAs.StringList, null, InputValidity.JustString, OutputValidity.StringList, DisplayUnits.NoUnits,
                 LedColourType.OutputLed, true)
        {
            _name = packagePath;
        }

        protected override void Input(ValueEventArgs e)
        {
            // A value of any other type, an empty list or an empty first entry is dropped and
            // nothing is sent.
            if (!(e is StringListValueEventArgs stringList))
                return;
            var first = stringList.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(first))
                return;
            // If no lookup function was given, array is null and the input is dropped. For
            // example, input ["a"] with a lookup that returns ["x","y"] sends ["a","x","y"].
            var array = _name?.Invoke(first).ToList();
            if (array == null)
                return;
            array.Insert(0, first);
            SendToDisplays(new StringListValueEventArgs(array));
        }

        private readonly Func<string, IEnumerable<string>> _name;
    }
}
