/*
 * Supplies preset Xamarin.Forms controls, layouts and list views whose constructors fix colours,
 * sizes and layout options, so each one arrives styled once constructed. Many presets check
 * Device.Idiom and enlarge fonts or heights on tablets. Several take a white flag that, when true,
 * sets black text or a white background. ContentButton is the one type with behaviour: it places
 * the caller's content under a near-transparent Button in a single-cell grid and re-raises that
 * button's taps as its own Clicked event. The list presets pick their row cell through a
 * DataTemplate, and no state is shared between the types.
 */
using NorvoVik.ViewCells;
using NorvoVik.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Flurl;
using Flurl.Http;
using Acr.UserDialogs;

namespace NorvoVik.Formats
{
    /// <summary>
    /// Black text on white, the reverse of TMButton's white text on its coloured background.
    /// </summary>
    public class TMCheckButton : Button
    {
        public TMCheckButton()
        {
            TextColor = Color.Black;
            BackgroundColor = Color.White;
        }
    }

			
	/// <summary>
	/// Both grid children share the single star cell. ContentContainer is added first and the
	/// Button second, so the Button lies on top and any tap over the content reaches it and comes
	/// out as Clicked, with this ContentButton as the sender.
	/// </summary>
	[ContentProperty("Content")]
	public class ContentButton : ContentView
	{
		protected Grid ContentGrid;
		protected ContentView ContentContainer;

		/// <summary>
		/// Hides ContentView.Content so caller content goes into ContentContainer while
		/// base.Content stays the grid; with [ContentProperty("Content")], a XAML child element
		/// lands here too.
		/// </summary>
		public new View Content
		{
			get { return ContentContainer.Content; }
			set
			{
				// Passing the grid's own ContentContainer or overlay button would nest a child
				// inside itself, so such values are ignored.
				if (ContentGrid.Children.Contains(value)) return;
				ContentContainer.Content = value;
			}
		}

		public event EventHandler Clicked;

		public ContentButton()
		{
			ContentGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
			ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			ContentContainer = new ContentView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			ContentGrid.Children.Add(ContentContainer);

			// ARGB #01000000 has an alpha of 1 out of 255, so the overlay is all but invisible
			// over the content while still covering it.
			var clickButton = new Button
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex("#01000000")
			};
			clickButton.Clicked += (sender, e) => OnClicked();
			ContentGrid.Children.Add(clickButton);

			// Must use base.Content: assigning Content here would hit the hiding property and
			// place the grid inside its own container.
			base.Content = ContentGrid;
		}

		public void OnClicked()
		{
			// Clicked is null when nobody subscribed, and the check keeps such a tap from
			// throwing. Being public, OnClicked also lets code raise Clicked without a tap.
			if (Clicked != null)
				Clicked(this, new EventArgs());
		}
	}

	public class TMHeader : Label
	{
		/// <summary>
		/// Always bold and centred; font size is 50 on tablets, else the platform's Medium named
		/// size. A false white flag leaves the default text colour.
		/// </summary>
		public TMHeader(Boolean white = true)
        {
            if (white)
            {
                TextColor = Color.Black;
            }
			
			HorizontalOptions = LayoutOptions.Center;
			if (Device.Idiom == TargetIdiom.Tablet)
            {
				FontAttributes = FontAttributes.Bold;
			    FontSize = 50;
			}
            else
            {
                FontAttributes = FontAttributes.Bold;
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
        }
    }

    public class TMLabel : Label
    {
        public TMLabel(Boolean white = true)
        {
            if (white)
            {
                TextColor = Color.Black;
            }
			// Tablets get font size 25; other idioms keep the default.
			if (Device.Idiom == TargetIdiom.Tablet)
            {
				FontSize = 25;
            }
        }
    }

    /// <summary>
    /// NameDateCell rows with uneven heights, so each cell may size its own row.
    /// </summary>
    public class TMAdvList : MenuListView
    {
        public TMAdvList()
        {
            DataTemplate advTemplate = new DataTemplate(typeof(NameDateCell));

            ItemTemplate = advTemplate;
            HasUnevenRows = true;
            BackgroundColor = Color.White;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }

	public class TMMultiSelectList : MenuListView
	{
		public TMMultiSelectList()
		{
			DataTemplate multiTemplate = new DataTemplate(typeof(MultiSelectCell));

			ItemTemplate = multiTemplate;
            // Fixed-height rows, unlike TMAdvList and TMAttendList.
            HasUnevenRows = false;
			BackgroundColor = Color.White;
			VerticalOptions = LayoutOptions.FillAndExpand;
		}
	}

	public class TMAttendList : MenuListView
	{
		public TMAttendList()
		{
			DataTemplate attendTemplate = new DataTemplate(typeof(AttendCell));

			ItemTemplate = attendTemplate;
			HasUnevenRows = true;
			BackgroundColor = Color.White;
			VerticalOptions = LayoutOptions.FillAndExpand;
		}
	}

	public class TMTextCell : TextCell
	{
		public TMTextCell()
		{
			DetailColor = Color.Blue;
			TextColor = Color.Black;
		}
	}

	public class TMEntry : Entry
	{
		public TMEntry()
		{
			BackgroundColor = Color.Black;
			TextColor = Color.White;

			// On WinPhone the black-and-white scheme is replaced by a gray background with black
			// text; the tablet height of 60 then applies on any platform.
			if (Device.OS == TargetPlatform.WinPhone)
			{
				BackgroundColor = Color.Gray;
				TextColor = Color.Black;
			}

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				HeightRequest = 60;
			}
				
			
		}
	}

	/// <summary>
	/// One header row, 30 high or 100 on tablets, over three columns in a 1:2:1 star ratio; at 400
	/// units wide they come to 100, 200 and 100.
	/// </summary>
	public class TMHeaderGrid : Grid
	{
		public TMHeaderGrid()
		{
			RowDefinitionCollection TMDataEntryRows = new RowDefinitionCollection();

			var headerheight = new RowDefinition();
			headerheight.Height = new GridLength(30);
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				headerheight.Height = new GridLength(100);
			}

			TMDataEntryRows.Add(headerheight);

			RowDefinitions = TMDataEntryRows;

			ColumnDefinitionCollection TMDataCols = new ColumnDefinitionCollection();

			ColumnDefinition TMDataCol1Star = new ColumnDefinition();
			TMDataCol1Star.Width = new GridLength(1, GridUnitType.Star);
			TMDataCols.Add(TMDataCol1Star);

			TMDataCol1Star = new ColumnDefinition();
			TMDataCol1Star.Width = new GridLength(2, GridUnitType.Star);
			TMDataCols.Add(TMDataCol1Star);

			TMDataCol1Star = new ColumnDefinition();
			TMDataCol1Star.Width = new GridLength(1, GridUnitType.Star);
			TMDataCols.Add(TMDataCol1Star);

			ColumnDefinitions = TMDataCols;

		}
	}

	/// <summary>
	/// Creates `rows` equal star rows that split the height evenly, e.g. 4 rows in 200 units give
	/// 50 each; zero or negative leaves no rows. The two columns use a 1:2 star ratio, so 300 units
	/// wide gives 100 and 200.
	/// </summary>
	public class TMDataGrid : Grid
	{
		public TMDataGrid(int rows)
		{

			RowDefinitionCollection TMDataRows = new RowDefinitionCollection();

			for (int i = 0; i < rows; i++)
			{
				RowDefinition TMDataRow = new RowDefinition();
				TMDataRow.Height = new GridLength(1, GridUnitType.Star);
				TMDataRows.Add(TMDataRow);
			}

			RowDefinitions = TMDataRows;

			ColumnDefinitionCollection TMDataCols = new ColumnDefinitionCollection();

			ColumnDefinition TMDataColumn = new ColumnDefinition();
			TMDataColumn.Width = new GridLength(1, GridUnitType.Star);
			TMDataCols.Add(TMDataColumn);

			TMDataColumn = new ColumnDefinition();
			TMDataColumn.Width = new GridLength(2, GridUnitType.Star);
			TMDataCols.Add(TMDataColumn);

			ColumnDefinitions = TMDataCols;

		}
	}

    public class TMButton: Button
    {
    	public TMButton()
		{

			BackgroundColor = Color.FromRgb(90, 59, 19);  //BSA Brown
			TextColor = Color.White;
		      
            // Tablets get a height of 60; other idioms keep the platform default.
            if (Device.Idiom == TargetIdiom.Tablet)
{
    HeightRequest = 60;
}
		}
    }

	public class TMPicker : Picker
	{
		public TMPicker()
		{
			BackgroundColor = Color.FromRgb(220, 220, 220);
		}
	}

	public class TMDatePicker : DatePicker
	{
		public TMDatePicker()
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				HeightRequest = 30;
		
			}
			
		}

	}

	public class TMTextCellListView : ListView
	{
		public TMTextCellListView()
		{
			VerticalOptions = LayoutOptions.FillAndExpand;
			HasUnevenRows = false;
			BackgroundColor = Color.White;

			// Each item must expose Name and Details, which are bound to the cell's text and
			// detail lines; Scout has both.
			DataTemplate tmheadertextcell = new DataTemplate(typeof(TMTextCell));
			tmheadertextcell.SetBinding(TextCell.TextProperty, "Name");
			tmheadertextcell.SetBinding(TextCell.DetailProperty, "Details");

			ItemTemplate = tmheadertextcell;

		}
	}

	public class TMContentPage : ContentPage
	{
		public TMContentPage(Boolean white = true)
		{
			// Device.OnPlatform takes iOS, Android and WinPhone values in that order, so the top
			// padding is 15 on iOS and 5 elsewhere; the other sides are always 5.
			Padding = new Thickness(5, Device.OnPlatform(15, 5, 5), 5, 5);

			if (white)
			{
				BackgroundColor = Color.White;
			}
		}
	}

	public class TMStackLayout : StackLayout
	{
		public TMStackLayout(Boolean ListPage, Boolean white = true)
		{
			VerticalOptions = LayoutOptions.StartAndExpand;

			// A list page fills the remaining height so a ListView inside can expand; other pages
			// start at the top.
			if (ListPage)
			{
				VerticalOptions = LayoutOptions.FillAndExpand;
			}
			
			HorizontalOptions = LayoutOptions.FillAndExpand;
			Orientation = StackOrientation.Vertical;
			if (white)
			{
				BackgroundColor = Color.White;
			}
		}
	}

	public class TMScrollView : ScrollView
	{
		public TMScrollView(Boolean white = true)
		{
			VerticalOptions = LayoutOptions.StartAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;

			if (white)
			{
				BackgroundColor = Color.White;
			}
		}
	}

	public class TMStackLayoutHorizontal : StackLayout
	{
		public TMStackLayoutHorizontal(Boolean white = true)
		{
			HorizontalOptions = LayoutOptions.StartAndExpand;
			Orientation = StackOrientation.Horizontal;
			if (white)
			{
				BackgroundColor = Color.White;
			}
		}
	}
}
