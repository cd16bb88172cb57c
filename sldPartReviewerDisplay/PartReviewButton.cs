using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace sldPartReviewerDisplay
{
	/// <summary>
	/// A review button that shows the icon kept under its own Name in the merged icon dictionary.
	/// The icon is a resource reference, so a new icon set from ChangeIconSize reaches it.
	/// </summary>
	public class PartReviewButton : Button
	{
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PartReviewButton));

		public PartReviewButton()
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

		/// <summary>
		/// Name is set by the view only after construction, so the icon is looked up here.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			SetResourceReference(ImageSourceProperty, Name);
		}
	}
}
