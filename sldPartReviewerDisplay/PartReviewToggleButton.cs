using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace sldPartReviewerDisplay
{
	/// <summary>
	/// A review toggle that shows the icon kept under its own Name in the merged icon dictionary.
	/// It also holds the icons for both states: under Name when not pressed and under Name +
	/// "Pressed" when pressed, for the pane to swap into ImageSource.
	/// </summary>
	public class PartReviewToggleButton : ToggleButton
	{
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PartReviewToggleButton));

		public static readonly DependencyProperty ImageSourceNotPressedProperty =
			DependencyProperty.Register("ImageSourceNotPressed", typeof(ImageSource), typeof(PartReviewToggleButton));

		public static readonly DependencyProperty ImageSourcePressedProperty =
			DependencyProperty.Register("ImageSourcePressed", typeof(ImageSource), typeof(PartReviewToggleButton));

		public PartReviewToggleButton()
		{
			var image = new Image();
			image.SetBinding(Image.SourceProperty, new Binding("ImageSource") { Source = this });
			Content = image;
		}

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public ImageSource ImageSourceNotPressed
		{
			get { return (ImageSource)GetValue(ImageSourceNotPressedProperty); }
			set { SetValue(ImageSourceNotPressedProperty, value); }
		}

		public ImageSource ImageSourcePressed
		{
			get { return (ImageSource)GetValue(ImageSourcePressedProperty); }
			set { SetValue(ImageSourcePressedProperty, value); }
		}

		/// <summary>
		/// Name is set by the view only after construction, so the icons are looked up here.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			SetResourceReference(ImageSourceProperty, Name);
			SetResourceReference(ImageSourceNotPressedProperty, Name);
			SetResourceReference(ImageSourcePressedProperty, Name + "Pressed");
		}
	}
}
