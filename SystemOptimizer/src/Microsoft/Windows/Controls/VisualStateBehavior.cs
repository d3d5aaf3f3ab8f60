/*
 * Adds or removes a handler that runs whenever the given dependency property changes on one
 * object, through the property's descriptor for the target type. Removal takes effect only with
 * the same handler instance that was added, such as ControlBehavior's UpdateStateHandler.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Watches dependency properties of a control for the ControlBehaviors.
    /// </summary>
    public static class VisualStateBehavior
    {
        public static void AddValueChanged(DependencyProperty property, Type targetType, object component, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, targetType).AddValueChanged(component, handler);
        }

        public static void RemoveValueChanged(DependencyProperty property, Type targetType, object component, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, targetType).RemoveValueChanged(component, handler);
        }
    }
}
