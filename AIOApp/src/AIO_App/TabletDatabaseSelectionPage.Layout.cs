using AIO_App.Helpers;

namespace AIO_App;

public partial class TabletDatabaseSelectionPage
{
    // --------------------------------------------------------------------
    // Page layout
    // --------------------------------------------------------------------
    private void InitializeComponent()
    {
        // Builds one language cell of the language grid
        Frame CreateLanguageCell(int row, int column, EventHandler<TappedEventArgs> tapped, out StackLayout cell, out Image image, out Label label)
        {
            Frame frame = new Frame
            {
                BorderColor = Colors.Black,
                Padding = new Thickness(0),
                CornerRadius = 5
            };
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);

            cell = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 40,
                Padding = new Thickness(5, 0, 0, 0)
            };

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += tapped;
            tapGesture.NumberOfTapsRequired = 1;
            cell.GestureRecognizers.Add(tapGesture);

            image = new Image();
            cell.Children.Add(image);

            label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            cell.Children.Add(label);

            frame.Content = cell;
            return frame;
        }

        // --------------------------------------------------------------------
        // Database list column
        // --------------------------------------------------------------------
        column1 = new ColumnDefinition { Width = GridLength.Star };
        column2 = new ColumnDefinition { Width = GridLength.Star };

        TitleLbl = new Label
        {
            Text = "PH: All Databases",
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
            FontAttributes = FontAttributes.Bold
        };
        TitleLbl.SetBinding(Label.TextColorProperty, "textColor");

        AddDBBtn = new LinebreakButton
        {
            Text = "PH: Add Database",
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            LineBreakMode = LineBreakMode.WordWrap
        };
        AddDBBtn.Clicked += AddDBBtn_Clicked;

        EnableAllBtn = new LinebreakButton
        {
            Text = "PH: Enable",
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            LineBreakMode = LineBreakMode.WordWrap
        };
        EnableAllBtn.Clicked += EnableAllBtn_Clicked;

        DisableAllBtn = new LinebreakButton
        {
            Text = "PD: Disable",
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            LineBreakMode = LineBreakMode.WordWrap
        };
        DisableAllBtn.Clicked += DisableAllBtn_Clicked;

        StackLayout buttonStack = new StackLayout { Orientation = StackOrientation.Horizontal };
        buttonStack.Children.Add(AddDBBtn);
        buttonStack.Children.Add(EnableAllBtn);
        buttonStack.Children.Add(DisableAllBtn);

        DatabaseListView = new ListView();
        DatabaseListView.ItemSelected += DatabaseListView_ItemSelected;
        DatabaseListView.ItemTemplate = CreateDatabaseItemTemplate();

        StackLayout databaseStack = new StackLayout
        {
            WidthRequest = 500,
            HorizontalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetColumn(databaseStack, 0);
        databaseStack.Children.Add(TitleLbl);
        databaseStack.Children.Add(buttonStack);
        databaseStack.Children.Add(DatabaseListView);

        // --------------------------------------------------------------------
        // Language selection column
        // --------------------------------------------------------------------
        TitleLabel = new Label
        {
            Text = "PH: Select databases by Language",
            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
            HorizontalTextAlignment = TextAlignment.Center,
            FontAttributes = FontAttributes.Bold
        };
        TitleLabel.SetBinding(Label.TextColorProperty, "textColor");

        LanGrid = new Grid
        {
            Margin = new Thickness(20, 0, 20, 0),
            ColumnSpacing = 5,
            RowSpacing = 3
        };

        row0 = new RowDefinition();
        row1 = new RowDefinition();
        row2 = new RowDefinition();
        row3 = new RowDefinition();
        row4 = new RowDefinition();
        row5 = new RowDefinition();
        row6 = new RowDefinition();
        row7 = new RowDefinition();
        row8 = new RowDefinition();
        row9 = new RowDefinition();
        row10 = new RowDefinition();
        row11 = new RowDefinition();

        foreach (RowDefinition rowDefinition in new[] { row0, row1, row2, row3, row4, row5, row6, row7, row8, row9, row10, row11 })
            LanGrid.RowDefinitions.Add(rowDefinition);

        col1 = new ColumnDefinition { Width = GridLength.Star };
        col2 = new ColumnDefinition { Width = GridLength.Star };
        LanGrid.ColumnDefinitions.Add(col1);
        LanGrid.ColumnDefinitions.Add(col2);

        // Add headers
        srcLbl = new Label
        {
            Text = "PH: Source Languages",
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetRow(srcLbl, 0);
        Grid.SetColumn(srcLbl, 0);
        srcLbl.SetBinding(Label.TextColorProperty, "textColor");
        LanGrid.Children.Add(srcLbl);

        tarLbl = new Label
        {
            Text = "PH: Target Languages",
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetRow(tarLbl, 0);
        Grid.SetColumn(tarLbl, 1);
        tarLbl.SetBinding(Label.TextColorProperty, "textColor");
        LanGrid.Children.Add(tarLbl);

        // Source languages in column 0, target languages in column 1
        LanGrid.Children.Add(CreateLanguageCell(1, 0, TapGestureRecognizer_SrcTapped, out LanCell10, out LanCellImg10, out LanCellLbl10));
        LanGrid.Children.Add(CreateLanguageCell(1, 1, TapGestureRecognizer_TarTapped, out LanCell11, out LanCellImg11, out LanCellLbl11));
        LanGrid.Children.Add(CreateLanguageCell(2, 0, TapGestureRecognizer_SrcTapped, out LanCell20, out LanCellImg20, out LanCellLbl20));
        LanGrid.Children.Add(CreateLanguageCell(2, 1, TapGestureRecognizer_TarTapped, out LanCell21, out LanCellImg21, out LanCellLbl21));
        LanGrid.Children.Add(CreateLanguageCell(3, 0, TapGestureRecognizer_SrcTapped, out LanCell30, out LanCellImg30, out LanCellLbl30));
        LanGrid.Children.Add(CreateLanguageCell(3, 1, TapGestureRecognizer_TarTapped, out LanCell31, out LanCellImg31, out LanCellLbl31));
        LanGrid.Children.Add(CreateLanguageCell(4, 0, TapGestureRecognizer_SrcTapped, out LanCell40, out LanCellImg40, out LanCellLbl40));
        LanGrid.Children.Add(CreateLanguageCell(4, 1, TapGestureRecognizer_TarTapped, out LanCell41, out LanCellImg41, out LanCellLbl41));
        LanGrid.Children.Add(CreateLanguageCell(5, 0, TapGestureRecognizer_SrcTapped, out LanCell50, out LanCellImg50, out LanCellLbl50));
        LanGrid.Children.Add(CreateLanguageCell(5, 1, TapGestureRecognizer_TarTapped, out LanCell51, out LanCellImg51, out LanCellLbl51));
        LanGrid.Children.Add(CreateLanguageCell(6, 0, TapGestureRecognizer_SrcTapped, out LanCell60, out LanCellImg60, out LanCellLbl60));
        LanGrid.Children.Add(CreateLanguageCell(6, 1, TapGestureRecognizer_TarTapped, out LanCell61, out LanCellImg61, out LanCellLbl61));
        LanGrid.Children.Add(CreateLanguageCell(7, 0, TapGestureRecognizer_SrcTapped, out LanCell70, out LanCellImg70, out LanCellLbl70));
        LanGrid.Children.Add(CreateLanguageCell(7, 1, TapGestureRecognizer_TarTapped, out LanCell71, out LanCellImg71, out LanCellLbl71));
        LanGrid.Children.Add(CreateLanguageCell(8, 0, TapGestureRecognizer_SrcTapped, out LanCell80, out LanCellImg80, out LanCellLbl80));
        LanGrid.Children.Add(CreateLanguageCell(8, 1, TapGestureRecognizer_TarTapped, out LanCell81, out LanCellImg81, out LanCellLbl81));
        LanGrid.Children.Add(CreateLanguageCell(9, 0, TapGestureRecognizer_SrcTapped, out LanCell90, out LanCellImg90, out LanCellLbl90));
        LanGrid.Children.Add(CreateLanguageCell(9, 1, TapGestureRecognizer_TarTapped, out LanCell91, out LanCellImg91, out LanCellLbl91));
        LanGrid.Children.Add(CreateLanguageCell(10, 0, TapGestureRecognizer_SrcTapped, out LanCell100, out LanCellImg100, out LanCellLbl100));
        LanGrid.Children.Add(CreateLanguageCell(10, 1, TapGestureRecognizer_TarTapped, out LanCell101, out LanCellImg101, out LanCellLbl101));
        LanGrid.Children.Add(CreateLanguageCell(11, 0, TapGestureRecognizer_SrcTapped, out LanCell110, out LanCellImg110, out LanCellLbl110));
        LanGrid.Children.Add(CreateLanguageCell(11, 1, TapGestureRecognizer_TarTapped, out LanCell111, out LanCellImg111, out LanCellLbl111));

        // Filter switch
        FilterSwitch = new Switch();
        FilterSwitch.Toggled += FilterSwitch_Toggled;
        FilterSwitch.SetBinding(BindableObject.BindingContextProperty, "Settings", BindingMode.OneWay);
        FilterSwitch.SetBinding(Switch.IsToggledProperty, "b_LanguageFilter", BindingMode.OneWay);

        FilterLbl = new Label { Text = "PH: Filter databases by language selection" };

        StackLayout filterStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(10, 0, 0, 0)
        };
        filterStack.Children.Add(FilterSwitch);
        filterStack.Children.Add(FilterLbl);

        StackLayout languageStack = new StackLayout
        {
            WidthRequest = 500,
            HorizontalOptions = LayoutOptions.CenterAndExpand
        };
        languageStack.Children.Add(TitleLabel);
        languageStack.Children.Add(LanGrid);
        languageStack.Children.Add(filterStack);

        ScrollView languageScroller = new ScrollView { Content = languageStack };
        Grid.SetColumn(languageScroller, 1);

        Grid contentGrid = new Grid();
        contentGrid.ColumnDefinitions.Add(column1);
        contentGrid.ColumnDefinitions.Add(column2);
        contentGrid.Children.Add(databaseStack);
        contentGrid.Children.Add(languageScroller);

        // --------------------------------------------------------------------
        // Apply button and page content
        // --------------------------------------------------------------------
        ApplyBtn = new LinebreakButton
        {
            Text = "PH: Apply",
            WidthRequest = 175,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Margin = new Thickness(0, 0, 0, 10),
            LineBreakMode = LineBreakMode.WordWrap
        };
        ApplyBtn.Clicked += ApplyBtn_Clicked;

        mainStack = new StackLayout();
        mainStack.Children.Add(contentGrid);
        mainStack.Children.Add(ApplyBtn);

        Content = new ScrollView
        {
            Orientation = ScrollOrientation.Both,
            HorizontalOptions = LayoutOptions.Center,
            Content = mainStack
        };
    }
}
