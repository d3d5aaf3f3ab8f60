/*
 * Drives the visual states of TextBoxBase controls. Attaching subscribes UpdateStateHandler to
 * changes of IsMouseOver, IsEnabled and IsReadOnly. Detaching removes the same three
 * subscriptions. UpdateState picks one named state from those flags and then calls the base.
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
    public class TextBoxBaseBehavior : ControlBehavior
    {
        #region Properties

        protected internal override Type TargetType
        {
            get { return typeof(TextBoxBase); }
        }

        #endregion

        #region Methods

        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);

            var textBoxBase = (TextBoxBase)control;

            var controlType = typeof(TextBoxBase);
            VisualStateBehavior.AddValueChanged(UIElement.IsMouseOverProperty, controlType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.AddValueChanged(UIElement.IsEnabledProperty, controlType, textBoxBase, UpdateStateHandler);
            // IsReadOnly is watched because it selects its own visual state below.
            VisualStateBehavior.AddValueChanged(TextBoxBase.IsReadOnlyProperty, controlType, textBoxBase, UpdateStateHandler);
        }

        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);

            var textBoxBase = (TextBoxBase)control;

            var controlType = typeof(TextBoxBase);
            // The removals mirror the three additions in OnAttach, using the same property, owner
            // type and handler for each.
            VisualStateBehavior.RemoveValueChanged(UIElement.IsMouseOverProperty, controlType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(UIElement.IsEnabledProperty, controlType, textBoxBase, UpdateStateHandler);
            VisualStateBehavior.RemoveValueChanged(TextBoxBase.IsReadOnlyProperty, controlType, textBoxBase, UpdateStateHandler);
        }

        protected override void UpdateState(Control control, bool useTransitions)
        {
            var textBoxBase = (TextBoxBase)control;

            // The order of checks sets the priority: Disabled, then ReadOnly, then MouseOver, then
            // Normal. For example, a read-only box under the pointer stays in ReadOnly and shows
            // no hover state, while a disabled read-only box shows Disabled.
            if (!textBoxBase.IsEnabled)
            {
                VisualStateManager.GoToState(textBoxBase, "Disabled", useTransitions);
            }
            else if (textBoxBase.IsReadOnly)
            {
                VisualStateManager.GoToState(textBoxBase, "ReadOnly", useTransitions);
            }
            else if (textBoxBase.IsMouseOver)
            {
                VisualStateManager.GoToState(textBoxBase, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(textBoxBase, "Normal", useTransitions);
            }

            // The base update runs after this state has been chosen.
            base.UpdateState(control, useTransitions);
        }

        #endregion
    }
}
