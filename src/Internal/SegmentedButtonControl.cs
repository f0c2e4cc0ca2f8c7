/*
 * A view with a list of segmented buttons that keeps the checked button in step with
 * CheckedButtonIndex. A change to the index marks the button at that position checked and all
 * others unchecked, and checking a button moves the index to it. Collection changes, and button
 * property changes other than IsChecked, are passed to a native callback when one is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class SegmentedButtonControl : View {
        static SegmentedButtonControl() {
            CheckedButtonIndexProperty = BindingUtils.CreateProperty((SegmentedButtonControl o) => o.CheckedButtonIndex, 0, OnCheckedButtonIndexChanged);
        }

        static void OnCheckedButtonIndexChanged(BindableObject obj, int oldValue, int newValue) {
            ((SegmentedButtonControl)obj).OnCheckedButtonIndexChanged(oldValue, newValue);
        }

        public static readonly BindableProperty CheckedButtonIndexProperty;

        readonly SegmentedButtonCollection buttons = new SegmentedButtonCollection();
        ISegmentedControlNativeCallback nativeCallback;

        public SegmentedButtonControl() {
            buttons.CollectionChanged += OnButtonsCollectionChanged;
            buttons.ItemPropertyChanged += OnButtonPropertyChanged;
        }

        public IList<SegmentedButton> Buttons { get { return buttons; } }

        public int CheckedButtonIndex {
            get { return (int)GetValue(CheckedButtonIndexProperty); }
            set { SetValue(CheckedButtonIndexProperty, value); }
        }

        public event EventHandler CheckedIndexChanged;
        void RaiseCheckedIndexChanged() {
            if(CheckedIndexChanged != null)
                CheckedIndexChanged(this, EventArgs.Empty);
        }

        void OnButtonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if(nativeCallback != null)
                nativeCallback.NotifyButtonCollectionChanged();
            // Example: with three buttons and index 2, removing one leaves two buttons, so the
            // index falls back to 0. Setting the index runs its own update, and the call below
            // then runs again.
            if(CheckedButtonIndex >= Buttons.Count)
                CheckedButtonIndex = 0;
            // Only the button at CheckedButtonIndex stays checked, also after an insert before it or
            // the add of a checked button.
            UpdateButtonsCheckedState();
        }
        void OnButtonPropertyChanged(object sender, PropertyChangedEventArgs e) {
            SegmentedButton button = (SegmentedButton)sender;
            // Checking a button makes its position the checked index, and the index change then
            // unchecks the other buttons.
            if(e.PropertyName == "IsChecked") {
                CheckedButtonIndex = Buttons.IndexOf(button);
                return;
            }
            if(nativeCallback != null)
                nativeCallback.NotifyButtonPropertyChanged(button, Buttons.IndexOf(button));
        }
        void UpdateButtonsCheckedState() {
            // The handler is detached while the loop sets IsChecked, so these writes do not come
            // back through OnButtonPropertyChanged and move CheckedButtonIndex partway through the
            // loop.
            buttons.ItemPropertyChanged -= OnButtonPropertyChanged;
            for(int i = 0; i < Buttons.Count; i++)
                Buttons[i].IsChecked = i == CheckedButtonIndex;
            buttons.ItemPropertyChanged += OnButtonPropertyChanged;
        }
        /// <summary>
        /// Only the latest callback is kept, and passing null stops the notifications.
        /// </summary>
        public void SetNativeCallback(ISegmentedControlNativeCallback value) {
            nativeCallback = value;
        }

        /// <summary>
        /// Buttons are updated before CheckedIndexChanged is raised, so handlers see the new
        /// checked state.
        /// </summary>
        void OnCheckedButtonIndexChanged(int oldValue, int newValue) {
            UpdateButtonsCheckedState();
            RaiseCheckedIndexChanged();
        }
    }
}
