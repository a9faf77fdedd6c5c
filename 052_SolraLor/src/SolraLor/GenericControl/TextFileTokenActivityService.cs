/*
 * Integer parameter controller bound to a PageEditorActivityService, adding nothing beyond its
 * base.
 */
namespace SolraLor.GenericControl {
  using PRIRORA.SolraLor.GenericControl;

  class TextFileTokenActivityService : ParameterController<int> {
    public TextFileTokenActivityService(PageEditorActivityService categoryHeader) : base(categoryHeader) {
    }
  }
}
