/*
 * Forces an element to redraw immediately by synchronously invoking an empty delegate on its
 * dispatcher at Render priority.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace NS_3D_Projection
{
    public static class ExtensionMethods
    {
        private static readonly Action EmptyDelegate = delegate () { };

        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
