/*
 * Keeps a text value stored in user storage and raises nextUri with the new text whenever a
 * hardware update sees text that differs from the last text reported. The initial text counts as
 * already reported.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class XmlFileSettings : TextGenericFunction
    {
        private string lastText;

        public XmlFileSettings(FunctionId functionId, string initialText, string[] options) : 
            base(new TextValueEventArgs(initialText), false)
        {
            lastText = initialText;
            SetFunctions(new TextGenericAssignerFunction(functionId, options, this), new UserStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        public event EventHandler<string> nextUri;

        public void ExtractResource()
        {
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();
        }

        protected override void UpdateHardware()
        {
            var text = CurrentTextValue.TxtValue;
            // Identical text on repeated updates raises nothing.
            if (text != lastText)
            {
                lastText = text;
                nextUri?.Invoke(this, text);
            }
        }
    }
}
