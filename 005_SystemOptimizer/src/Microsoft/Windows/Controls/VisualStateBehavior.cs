using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Attaches a ControlBehavior to a control (VisualStateBehavior.Behavior, settable in a style)
    /// and watches dependency properties for the behaviors.
    /// </summary>
    public static class VisualStateBehavior
    {
        public static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached("Behavior", typeof(ControlBehavior), typeof(VisualStateBehavior),
                                                new PropertyMetadata(null, OnBehaviorChanged));

        public static ControlBehavior GetBehavior(DependencyObject obj)
        {
            return (ControlBehavior)obj.GetValue(BehaviorProperty);
        }

        public static void SetBehavior(DependencyObject obj, ControlBehavior value)
        {
            obj.SetValue(BehaviorProperty, value);
        }

        private static void OnBehaviorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as Control;
            if (control == null) return;
            (e.OldValue as ControlBehavior)?.Detach(control);
            (e.NewValue as ControlBehavior)?.Attach(control);
        }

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
