/*
 * Three modes numbered 0, 1 and 2; an unassigned value defaults to OwnAll.
 */
namespace DanteStageboxGUI
{
    internal enum FormInvoker
    {
        OwnAll = 0,
        TakeAll,
        ReleaseAll
    }

}
