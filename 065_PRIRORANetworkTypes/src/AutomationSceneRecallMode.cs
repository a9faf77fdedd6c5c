/*
 * How an automation scene is recalled; Simple is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AutomationSceneRecallMode
    {
        Simple = 0,
        RolledUp = 1
    }
}
