/*
 * Automation peer that reports its owner as a Window with a fixed name and exposes no child peers,
 * so automation clients see none of the owner's descendants through it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace PRIRORA.GUIUtils
{
    public class CustomWindowAutomationPeer : FrameworkElementAutomationPeer
    {
        public CustomWindowAutomationPeer(FrameworkElement owner) : base(owner) { }

        protected override String GetNameCore()
        {
            return "CustomWindowAutomationPeer";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return new List<AutomationPeer>();
        }
    }
}
