/*
 * Builds a button-like control by laying a grid that ignores input over a full-size Button. Taps
 * reach the Button while the grid shows an optional image next to a label. Text goes through a
 * bindable property to the label. The colour properties forward to the label or the Button, and
 * Clicked attaches handlers directly to the Button.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class ButtonControl : Grid {
		public static readonly BindableProperty TextProperty = BindingUtils.CreateProperty<ButtonControl, string>(o => o.Text, null, OnTextChanged);

		static void OnTextChanged(BindableObject obj, string oldValue, string newValue) {
			((ButtonControl)obj).OnTextChanged();
		}

		Grid infoGrid;
		Image image;
		Label label;
		Button button;

		public ButtonControl() {
			// The Button's own text stays empty, because the visible text is drawn by the label in
			// infoGrid.
			button = new Button() { HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true), Text = "", CornerRadius = 0 };
			image = new Image() { HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true), Aspect = Aspect.AspectFit, InputTransparent = true };
			label = new Label() { HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true), VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true), InputTransparent = true };

			infoGrid = new Grid() {
				HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
				VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
				Padding = new Thickness(6, 6, 6, 6),
				ColumnSpacing = 0,
				InputTransparent = true
			};
			// There are five columns: star, auto for the image, an absolute spacer, auto for the
			// label, and star. The two outer star columns split the free space, so the image and
			// label sit centred as a pair.
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			infoGrid.Children.Add(image, 1, 0);
			infoGrid.Children.Add(label, 3, 0);

			RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Children.Add(button, 0, 0);
			// It shares cell (0,0) with the Button and is added after it, so it draws on top.
			Children.Add(infoGrid, 0, 0);
		}

		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color TextColor {
			get { return label.TextColor; }
			set { label.TextColor = value; }
		}

		public Color BorderColor {
			get { return button.BorderColor; }
			set { button.BorderColor = value; }
		}

		public Color ButtonColor {
			get { return button.BackgroundColor; }
			set { button.BackgroundColor = value; }
		}

		ImageSource imageSource;
		public ImageSource ImageSource {
			get { return imageSource; }
			set {
				// The check compares references, so assigning the same instance again changes
				// nothing.
				if (imageSource != value) {
					imageSource = value;
					image.Source = imageSource;

					// The spacer is 15 wide only when an image is set. With no image it collapses
					// to 0, so the label is not shifted by an empty gap.
					infoGrid.ColumnDefinitions[2].Width = imageSource != null ? 15 : 0;
				}
			}
		}

		public event EventHandler Clicked {
			// Handlers go straight onto the inner Button's Clicked event, and removal is forwarded
			// the same way.
			add { button.Clicked += value; }
			remove { button.Clicked -= value; }
		}

		protected void OnTextChanged() {
			label.Text = Text;
		}
	}
}
