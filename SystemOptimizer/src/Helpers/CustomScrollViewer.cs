/*
 * Keeps two flags on a ScrollViewer that say whether its vertical offset is near the top or near
 * the bottom. The flags are recomputed on every scroll change. Both are dependency properties
 * registered as attached, so they can be bound on the instance through the wrappers or read and
 * set on any DependencyObject through the static Get/Set methods. Both default to true and are
 * marked AffectsRender.
 */
using System.Windows;
using System.Windows.Controls;

namespace SystemOptimizer.Helpers
{
    public class CustomScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Registered as attached rather than plain. The default of true means both flags report
        /// true until the first scroll change updates them.
        /// </summary>
        public static readonly DependencyProperty VerticallScrollIsBottomProperty =
            DependencyProperty.RegisterAttached("VerticallScrollIsBottom", typeof(bool), typeof(CustomScrollViewer),
                                                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty VerticallScrollIsHomeProperty =
            DependencyProperty.RegisterAttached("VerticallScrollIsHome", typeof(bool), typeof(CustomScrollViewer),
                                                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        [System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Bindable(true)]
        public bool VerticallScrollIsBottom
        {
            get { return (bool)GetValue(VerticallScrollIsBottomProperty); }
            set { SetValue(VerticallScrollIsBottomProperty, value); }
        }

        [System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Bindable(true)]
        public bool VerticallScrollIsHome
        {
            get { return (bool)GetValue(VerticallScrollIsHomeProperty); }
            set { SetValue(VerticallScrollIsHomeProperty, value); }
        }

        /// <summary>
        /// Each static accessor throws ArgumentNullException for a null element before touching the
        /// property store.
        /// </summary>
        public static bool GetVerticallScrollIsBottom(DependencyObject element)
        {
            if (element == null) throw new System.ArgumentNullException("element");

            return (bool)element.GetValue(VerticallScrollIsBottomProperty);
        }

        public static bool GetVerticallScrollIsHome(DependencyObject element)
        {
            if (element == null) throw new System.ArgumentNullException("element");

            return (bool)element.GetValue(VerticallScrollIsHomeProperty);
        }

        public static void SetVerticallScrollIsBottom(DependencyObject element, bool verticallScrollIsBottom)
        {
            if (element == null) throw new System.ArgumentNullException("element");

            element.SetValue(VerticallScrollIsBottomProperty, verticallScrollIsBottom);
        }

        public static void SetVerticallScrollIsHome(DependencyObject element, bool verticallScrollIsHome)
        {
            if (element == null) throw new System.ArgumentNullException("element");

            element.SetValue(VerticallScrollIsHomeProperty, verticallScrollIsHome);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // The top counts as reached within 3 units of offset. For example, an offset of 2.5
            // gives true and an offset of 4 gives false.
            VerticallScrollIsHome = VerticalOffset <= 3;
            // The bottom counts as reached within 3 units of ScrollableHeight. With a
            // ScrollableHeight of 500, an offset of 497 gives true. When the content fits and
            // ScrollableHeight is 0, both flags are true at offset 0.
            VerticallScrollIsBottom = VerticalOffset >= ScrollableHeight - 3;

            // The flags are set before the base raises ScrollChanged, so its listeners read values
            // that are already updated.
            base.OnScrollChanged(e);
        }
    }
}
