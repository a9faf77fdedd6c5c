/*
 * Builds a container view model with one string assigner control. The control is registered as a
 * child, set up per assigner under the property's own name, and bound to the network function id
 * passed to the constructor.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.VirtualKeyboard.Data
{
   public class KeyboardWindowViewModel : ContainerViewModel
   {
      private readonly StringAssignerControlViewModel keyboardInputLanguageCulture;

      public KeyboardWindowViewModel(NetworkFunctionId keyboardInputLanguageFuncId)
      {
         // The field is assigned inside the AddChildren call, so the property used on the next
         // lines already returns this instance.
         AddChildren(keyboardInputLanguageCulture = new StringAssignerControlViewModel());

         // One keyboard per program, so one control per assigner; the property name identifies it.
         KeyboardInputLanguageCulture.BuildAssignerControl(new AssignerScope() { Regularity = AssignerRegularity.PerAssigner }, nameof(KeyboardInputLanguageCulture));
         KeyboardInputLanguageCulture.AssignControlToFunction(keyboardInputLanguageFuncId);
      }

      public StringAssignerControlViewModel KeyboardInputLanguageCulture
      {
         get { return keyboardInputLanguageCulture; }
      }
   }
}
