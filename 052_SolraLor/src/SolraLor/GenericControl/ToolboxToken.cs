/*
 * Controller whose text value is kept in step with the name of a Domain. Setting ChangeStub
 * subscribes to that domain's NameChanged, so a rename is passed on through SortDatabase, while
 * UpdateHardware writes the current text value back into domain.Name. Every change to the domain
 * or to RegisterMethod reruns PublishFunction. That marks output valid whenever a domain is set,
 * and marks input required only when a domain is set and RegisterMethod is true.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary> Standard plugin with a Domain as input. </summary>
    public class ToolboxToken : ProjectAttribute
    {
        private readonly object childWrapper = new object();
        private Domain line;
        private bool activeLog;

        public ToolboxToken(FunctionId queryID, string activeFont)
            : base(new TextValueEventArgs(activeFont))
        {
            HidePlugin(Connection.CreateFunction(queryID, "Name"), Directory.CreateStream(this, GenericStorageProjectItemType.DirectAccess), ConfigScope.CreateContext(this));

            // With no domain yet, both input and output validity start as Ignored.
            PublishFunction();
        }

        public Domain ChangeStub
        {
            get
            {
                lock (childWrapper)
                {
                    return line;
                }
            }
            set
            {
                lock (childWrapper)
                {
                    // Assigning the same domain again returns early, so no duplicate handler is
                    // added and validity is not republished.
                    if (object.ReferenceEquals(line, value))
                    {
                        return;
                    }
                    // The old domain is unhooked first, so its later renames no longer reach this
                    // controller.
                    if (line != null)
                    {
                        line.NameChanged -= IncreasePciture;
                    }

                    line = value;

                    if (line != null)
                    {
                        line.NameChanged += IncreasePciture;
                    }

                    PublishFunction();
                }
            }
        }

        public bool RegisterMethod
        {
            get
            {
                return activeLog;
            }
            set
            {
                // Only a real change republishes validity.
                if (activeLog == value)
                    return;
                activeLog = value;
                PublishFunction();
            }
        }

        private void PublishFunction()
        {
            var hasDomain = ChangeStub != null;
            var outputValid = hasDomain;
            var inputRequired = hasDomain && RegisterMethod;

            GenericAssignerFunction.SetInputValidity(inputRequired ? InputValidity.Required : InputValidity.Ignored, true);
            GenericAssignerFunction.SetOutputValidity(outputValid ? OutputValidity.AlwaysValid : OutputValidity.Ignored, true);
        }

        protected override void UpdateHardware()
        {
            Domain domain = ChangeStub;
            if (domain == null) return;

            // Nothing is written when there is no domain or when the current value is not a
            // TextValueEventArgs.
            var textValue = (CurrentValue as TextValueEventArgs);
            if (textValue == null) return;

            domain.Name = textValue.TxtValue;
        }

        private void IncreasePciture(object queryID, NameChangedEventArgs activeFont)
        {
            Domain domain = ChangeStub;
            if (domain == null) return;
            
            // Wraps the domain's new name in a TextValueEventArgs and passes it on with false as
            // the second argument.
            SortDatabase(new TextValueEventArgs(domain.Name), false);
        }
    }
}
