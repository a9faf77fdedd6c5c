using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.VirtualKeyboard.Data
{
   public class KeyboardWindowViewModel : ContainerViewModel
   {
      private readonly StringAssignerControlViewModel keyboardInputLanguageCulture;

      public KeyboardWindowViewModel(NetworkFunctionId keyboardInputLanguageFuncId)
      {
         AddChildren(keyboardInputLanguageCulture = new StringAssignerControlViewModel());

         // Session regularity keeps the chosen language for the current session only; the property
         // name identifies the control.
         KeyboardInputLanguageCulture.BuildAssignerControl(new AssignerScope() { Regularity = AssignerRegularity.Session }, nameof(KeyboardInputLanguageCulture));
         // Ties the language value to the network function id the caller passes in.
         KeyboardInputLanguageCulture.AssignControlToFunction(keyboardInputLanguageFuncId);
      }

      public StringAssignerControlViewModel KeyboardInputLanguageCulture
      {
         get { return keyboardInputLanguageCulture; }
      }
   }
}
