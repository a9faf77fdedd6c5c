/*
 * Combines a view model's own input validity with the validity inherited from its parent, and
 * pushes the result down the tree of ServerStateViewModel children. A node is valid only when both
 * its local and its parent validity are InputValid. Setting LocalInputValidity or receiving a new
 * parent value recomputes the result, and any change cascades to descendants.
 */
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    public abstract class ServerStateViewModel : ViewModel
    {
        private InputValidity localInputValidity = InputValidity.InputValid;
        private InputValidity parentInputValidity = InputValidity.InputValid;
        private InputValidity inputValidity = InputValidity.InputValid;

        protected ServerStateViewModel()
        {
        }

        public InputValidity InputValidity
        {
            get { return inputValidity; }
            private set
            {
                if (inputValidity == value)
                {
                    return;
                }

                inputValidity = value;
                OnPropertyChanged("InputValidity");
                // Only children that are ServerStateViewModel receive the value. Each one
                // recomputes, and if its own result changes it passes that on further.
                foreach (ServerStateViewModel child in Children.OfType<ServerStateViewModel>())
                {
                    child.ParentInputValidity = value;
                }
            }
        }

        public InputValidity LocalInputValidity
        {
            get { return localInputValidity; }
            set
            {
                if (localInputValidity == value)
                {
                    return;
                }

                localInputValidity = value;
                UpdateInputValidity();
            }
        }

        private InputValidity ParentInputValidity
        {
            get { return parentInputValidity; }
            set
            {
                if (parentInputValidity == value)
                {
                    return;
                }

                parentInputValidity = value;
                UpdateInputValidity();
            }
        }

        private void UpdateInputValidity()
        {
            InputValidity = LocalInputValidity == InputValidity.InputValid && ParentInputValidity == InputValidity.InputValid
                ? InputValidity.InputValid
                : InputValidity.InputInvalid;
        }

        /// <summary>
        /// Sealed so the handoff always happens: a child added to an invalid parent starts invalid,
        /// even if its local validity is InputValid.
        /// </summary>
        protected sealed override void AddedChild(ViewModel vm)
        {
            base.AddedChild(vm);

            if (vm is ServerStateViewModel v)
            {
                v.ParentInputValidity = InputValidity;
            }
        }
    }
}
