/*
 * Detects the running platform once, in a static constructor, and exposes it for choosing values
 * per platform. It also checks whether the renderer flag and gesture service are in place. It can
 * overlay a red warning across a Grid.
 */
using DevExpress.Mobile.Core;
using System;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public static class PlatformHelper {
        public enum Platforms { iOS, Android, WinPhone, UWP, Other };
        public static Platforms Platform { get; internal set; }
        static PlatformHelper() {
            try {
                // The runtime platform string is matched against Device constants: WPF is reported
                // as WinPhone, and any unmatched platform as Other.
                switch(Device.RuntimePlatform) {
                    case Device.Android:
                        Platform = Platforms.Android;
                        break;
                    case Device.iOS:
                        Platform = Platforms.iOS;
                        break;
                    case Device.WPF:
                        Platform = Platforms.WinPhone;
                        break;
                    case Device.UWP:
                        Platform = Platforms.UWP;
                        break;
                    default:
                        Platform = Platforms.Other;
                        break;
                }
            }
            catch {
                // Any exception while reading the platform leaves the helper reporting Other.
                Platform = Platforms.Other;
            }
        }
        public static bool IsDevExpressPlatformInitialized() {
            // This is true only when GridControl.RendererLoaded is set and a gesture recognizer
            // service is registered in GlobalServices.
            return GridControl.RendererLoaded && Core.GlobalServices.Instance.GetService<IGestureRecognizerService>() != null;
        }

        static readonly string warningMessageText = "Сall DevExpress.Mobile.Forms.Init() before Xamarin.Forms.Forms.Init to make DevExpress controls work properly.";
        internal static void AppendWarningMessage(Grid container) {
            var warningContainer = new Grid() {
                InputTransparent = false,
                BackgroundColor = Color.Red
            };
            warningContainer.RowDefinitions.Add(new RowDefinition() {
                Height = new GridLength(1, GridUnitType.Star)
            });
            warningContainer.ColumnDefinitions.Add(new ColumnDefinition() {
                Width = new GridLength(1, GridUnitType.Star)
            });
            var message = new Label() {
                Text = warningMessageText,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            warningContainer.Children.Add(message);
            // The overlay starts at row 0 and column 0 and spans every row and column the
            // container has now, covering it. Because InputTransparent is false, it receives
            // touches instead of the controls beneath it.
            container.Children.Add(warningContainer, 0, container.ColumnDefinitions.Count, 0, container.RowDefinitions.Count);
        }

        /// <summary>
        /// For Platforms.Other this returns default(T), such as null for reference types or 0 for
        /// int.
        /// </summary>
        public static T OnPlatform<T>(T iOS, T Android, T WinPhone, T UWP) {
            switch(Platform) {
                case Platforms.iOS:
                    return iOS;
                case Platforms.Android:
                    return Android;
                case Platforms.WinPhone:
                    return WinPhone;
                case Platforms.UWP:
                    return UWP;
                default:
                    return default(T);
            }
        }
    }
}
