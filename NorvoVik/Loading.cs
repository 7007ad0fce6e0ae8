/*
 * Shows a placeholder page whose only content is a bold, centered "Loading..." label in size 25.
 */
using Xamarin.Forms;

namespace NorvoVik
{
	public class Loading : ContentPage
	{
		public Loading ()
		{
			Title = "Loading";
			Label header = new Label
			{
				Text = "Loading...",
				 Font=Font.SystemFontOfSize(25,FontAttributes.Bold),
				HorizontalOptions = LayoutOptions.Center,
			};

			Content = header;
		}
	}

}
