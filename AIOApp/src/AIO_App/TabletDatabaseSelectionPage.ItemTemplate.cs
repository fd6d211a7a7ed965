/*
 * Builds the row template for the page's database list, where each row is a ViewCell wrapping a
 * horizontal stack with a three-column grid of icon, name label and switch. These are bound to the
 * item's FullIconPath, Name and Active properties, and the cell's BindingContextChanged is routed
 * to ViewCell_BindingContextChanged.
 */
namespace AIO_App;
using Microsoft.Maui.Graphics;

public partial class TabletDatabaseSelectionPage : ContentPage
{
	private DataTemplate CreateDatabaseItemTemplate()
	{
		// The factory runs for each created cell, so every row gets its own controls and its own
		// handler subscription.
		return new DataTemplate(() =>
		{
			var cell = new ViewCell();
			cell.BindingContextChanged += ViewCell_BindingContextChanged;

			var stack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			var grid = new Grid
			{
				Margin = new Thickness(10, 0, 10, 0),
				WidthRequest = 480
			};
			// Star weights 10, 68 and 12 add up to 90, so the 480-wide grid splits into about 53,
			// 363 and 64 units.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(68, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });

			var icon = new Image
			{
				HeightRequest = 30,
				WidthRequest = 30,
				VerticalOptions = LayoutOptions.Center
			};
			icon.SetBinding(Image.SourceProperty, new Binding("FullIconPath"));
			Grid.SetColumn(icon, 0);
			grid.Children.Add(icon);

			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				TextColor = Colors.Black,
				Margin = new Thickness(5, 0, 0, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			Grid.SetColumn(nameLabel, 1);
			grid.Children.Add(nameLabel);

			var activeSwitch = new Switch
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			// TwoWay, so toggling the switch writes the new value back to the bound item's Active
			// property.
			activeSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Active", BindingMode.TwoWay));
			Grid.SetColumn(activeSwitch, 2);
			grid.Children.Add(activeSwitch);

			stack.Children.Add(grid);
			cell.View = stack;
			return cell;
		});
	}
}
