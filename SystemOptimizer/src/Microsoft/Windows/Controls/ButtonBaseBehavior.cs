/*
 * Drives the visual states of ButtonBase controls. Attaching subscribes UpdateStateHandler to
 * changes of IsMouseOver, IsEnabled and IsPressed. Detaching removes the same three subscriptions.
 * On each update, UpdateState picks one named visual state from the current flags and then calls
 * the base. ToggleButtonBehavior builds on this class by calling into each of these overrides.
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
    public class ButtonBaseBehavior : ControlBehavior
    {
        #region Properties

        protected internal override Type TargetType
        {
            get { return typeof(ButtonBase); }
        }

        #endregion

        #region Methods

        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);

            var buttonBase = (ButtonBase)control;

            // OnDetach passes the same properties, owner type and handler, so each subscription
            // made here has a matching removal.
            var controlType = typeof(ButtonBase);
            VisualStateBehavior.AddValueChanged(UIElement.IsMouseOverProperty, controlType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(UIElement.IsEnabledProperty, controlType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(ButtonBase.IsPressedProperty, controlType, buttonBase, UpdateStateHandler);
        }

        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);

            var buttonBase = (ButtonBase)control;

            var controlType = typeof(ButtonBase);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsMouseOverProperty, controlType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsEnabledProperty, controlType, buttonBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(ButtonBase.IsPressedProperty, controlType, buttonBase, UpdateStateHandler);
        }

        protected override void UpdateState(Control control, bool useTransitions)
        {
            var buttonBase = (ButtonBase)control;

            // The order of checks sets the priority: Disabled, then Pressed, then MouseOver, then
            // Normal. For example, a disabled button under the pointer shows Disabled, and an
            // enabled button that is pressed while under the pointer shows Pressed.
            if (!buttonBase.IsEnabled)
            {
                VisualStateManager.GoToState(buttonBase, "Disabled", useTransitions);
            }
            else if (buttonBase.IsPressed)
            {
                VisualStateManager.GoToState(buttonBase, "Pressed", useTransitions);
            }
            else if (buttonBase.IsMouseOver)
            {
                VisualStateManager.GoToState(buttonBase, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(buttonBase, "Normal", useTransitions);
            }

            // The base update runs after this state group has been chosen.
            base.UpdateState(control, useTransitions);
        }

        #endregion
    }
}
