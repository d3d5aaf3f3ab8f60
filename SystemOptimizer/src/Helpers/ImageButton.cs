/*
 * A Button that carries two image sources, one for normal display and one for disabled display.
 * Both are dependency properties that default to null. The class does not choose between the
 * images itself; it only stores them so that styles and bindings can use them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemOptimizer.Helpers
{
	/// <summary>
	/// This class derived from Button class and represents a custom image button control
	/// </summary>
	public class ImageButton : Button
	{
		#region Dependency properties

		/// <summary>
		/// Registered as a plain dependency property, so it can be bound or set from a style.
		/// </summary>
		public static readonly DependencyProperty ButtonImageProperty =
			DependencyProperty.Register("ButtonImage", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

		public static readonly DependencyProperty DisabledButtonImageProperty =
			DependencyProperty.Register("DisabledButtonImage", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

		#endregion

		#region Properties

		public ImageSource ButtonImage
		{
			get { return (ImageSource)this.GetValue(ButtonImageProperty); }
			set { this.SetValue(ButtonImageProperty, value); }
		}

		public ImageSource DisabledButtonImage
		{
			get { return (ImageSource)this.GetValue(DisabledButtonImageProperty); }
			set { this.SetValue(DisabledButtonImageProperty, value); }
		}

		#endregion
	}
}
