/*
 * Extends ButtonBaseBehavior with check states for ToggleButton. Attaching and detaching add or
 * remove an IsChecked subscription on top of the three button subscriptions made by the base.
 * UpdateState sets the check state first, then lets the base set the Disabled, Pressed, MouseOver
 * or Normal state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using SystemOptimizer.Helpers;

namespace Microsoft.Windows.Controls
{
    public class ToggleButtonBehavior : ButtonBaseBehavior
    {
        #region Properties

        protected internal override Type TargetType
        {
            get { return typeof(ToggleButton); }
        }

        #endregion

        #region Methods

        protected override void OnAttach(Control control)
        {
            // The base call has already subscribed IsMouseOver, IsEnabled and IsPressed, so
            // IsChecked is the only addition here.
            base.OnAttach(control);

            var toggleButton = (ToggleButton)control;

            var controlType = typeof(ToggleButton);
            VisualStateBehavior.AddValueChanged(ToggleButton.IsCheckedProperty, controlType, toggleButton, UpdateStateHandler);
        }

        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);

            var toggleButton = (ToggleButton)control;

            var controlType = typeof(ToggleButton);
            VisualStateBehavior.RemoveValueChanged(ToggleButton.IsCheckedProperty, controlType, toggleButton, UpdateStateHandler);
        }

        protected override void UpdateState(Control control, bool useTransitions)
        {
            var toggleButton = (ToggleButton)control;

            // A null IsChecked, which occurs for a three-state toggle, maps to Indeterminate. True
            // maps to Checked and false maps to Unchecked.
            if (toggleButton.IsChecked == null)
            {
                VisualStateManager.GoToState(toggleButton, "Indeterminate", useTransitions);
            }
            else if (toggleButton.IsChecked.Value)
            {
                VisualStateManager.GoToState(toggleButton, "Checked", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(toggleButton, "Unchecked", useTransitions);
            }

            // Calling ButtonBaseBehavior.UpdateState also applies the common button state, so each
            // update sets both a check state and a common state.
            base.UpdateState(control, useTransitions);
        }

        #endregion
    }
}
