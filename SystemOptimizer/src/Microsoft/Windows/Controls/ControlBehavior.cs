using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Base of the behaviors that move a control between its visual states; the derived class
    /// registers the properties to watch in OnAttach.
    /// </summary>
    public abstract class ControlBehavior
    {
        protected ControlBehavior()
        {
            UpdateStateHandler = (sender, e) => UpdateState((Control)sender, true);
        }

        /// <summary>
        /// The control type the behavior serves; other controls are left alone.
        /// </summary>
        protected internal abstract Type TargetType { get; }

        /// <summary>
        /// One delegate per behavior, so the same handler is both added and removed.
        /// </summary>
        protected EventHandler UpdateStateHandler { get; private set; }

        /// <summary>
        /// The state is set without transitions once the control has loaded its template.
        /// </summary>
        protected virtual void OnAttach(Control control)
        {
            control.Loaded += OnLoaded;
        }

        protected virtual void OnDetach(Control control)
        {
            control.Loaded -= OnLoaded;
        }

        protected virtual void UpdateState(Control control, bool useTransitions)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateState((Control)sender, false);
        }
    }
}
