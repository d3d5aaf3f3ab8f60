/*
 * Drives the visual states of a ProgressBar. Attaching subscribes UpdateStateHandler to changes of
 * IsIndeterminate, and detaching removes that subscription. UpdateState moves the bar to
 * Determinate or Indeterminate and then calls the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SystemOptimizer.Helpers;

namespace Microsoft.Windows.Controls
{
    public class ProgressBarBehavior : ControlBehavior
    {
        #region Properties

        protected internal override Type TargetType
        {
            get { return typeof(ProgressBar); }
        }

        #endregion

        #region Methods

        protected override void OnAttach(Control control)
        {
            base.OnAttach(control);

            var progressBar = (ProgressBar)control;

            var controlType = typeof(ProgressBar);
            // Only IsIndeterminate is watched, so changes to other properties, like Value, trigger
            // no state update from here.
            VisualStateBehavior.AddValueChanged(ProgressBar.IsIndeterminateProperty, controlType, progressBar, UpdateStateHandler);
        }

        protected override void OnDetach(Control control)
        {
            base.OnDetach(control);

            var progressBar = (ProgressBar)control;

            var controlType = typeof(ProgressBar);
            VisualStateBehavior.RemoveValueChanged(ProgressBar.IsIndeterminateProperty, controlType, progressBar, UpdateStateHandler);
        }

        protected override void UpdateState(Control control, bool useTransitions)
        {
            var progressBar = (ProgressBar)control;

            // There are exactly two outcomes. False gives Determinate and true gives
            // Indeterminate.
            if (!progressBar.IsIndeterminate)
            {
                VisualStateManager.GoToState(progressBar, "Determinate", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(progressBar, "Indeterminate", useTransitions);
            }

            base.UpdateState(control, useTransitions);
        }

        #endregion
    }
}
