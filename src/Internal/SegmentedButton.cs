/*
 * Defines a bindable segmented-control button with Text and IsChecked, and a collection that
 * passes on PropertyChanged from each button it holds through one ItemPropertyChanged event.
 * IsCheckedChanged is raised only when the checked value really changes. The collection subscribes
 * to a button on insert and replace and unsubscribes on replace, remove and clear, so a button
 * taken out no longer reports through it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class SegmentedButton : BindableObject {
        /// <summary>
        /// The bindable properties are created before any instance exists. Text defaults to null
        /// and IsChecked to false.
        /// </summary>
        static SegmentedButton() {
            TextProperty = BindingUtils.CreateProperty((SegmentedButton o) => o.Text, null);
            IsCheckedProperty = BindingUtils.CreateProperty((SegmentedButton o) => o.IsChecked, false, OnIsCheckedChanged);
        }

        public static readonly BindableProperty TextProperty;
        public static readonly BindableProperty IsCheckedProperty;

        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsChecked {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        static void OnIsCheckedChanged(BindableObject obj, bool oldValue, bool newValue) {
            if(oldValue == newValue)
                return;
            ((SegmentedButton)obj).OnIsCheckedChanged(oldValue, newValue);
        }

        public event EventHandler IsCheckedChanged;
        void RaiseIsCheckedChanged() {
            if(IsCheckedChanged != null)
                IsCheckedChanged(this, EventArgs.Empty);
        }

        void OnIsCheckedChanged(bool oldValue, bool newValue) {
            RaiseIsCheckedChanged();
        }
    }

    class SegmentedButtonCollection : ObservableCollection<SegmentedButton> {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        /// <summary>
        /// Null items are allowed; the subscribe and unsubscribe helpers skip them.
        /// </summary>
        protected override void InsertItem(int index, SegmentedButton item) {
            SubscribeItemEvents(item);
            base.InsertItem(index, item);
        }
        /// <summary>
        /// The old item is unsubscribed before it is replaced and the new one is subscribed after,
        /// so nothing is passed on from a button the collection no longer holds.
        /// </summary>
        protected override void SetItem(int index, SegmentedButton item) {
            UnsubscribeItemEvents(this[index]);
            base.SetItem(index, item);
            SubscribeItemEvents(item);
        }
        protected override void RemoveItem(int index) {
            UnsubscribeItemEvents(this[index]);
            base.RemoveItem(index);
        }
        /// <summary>
        /// Every item is unsubscribed first, because after base.ClearItems the items can no longer
        /// be reached through the indexer.
        /// </summary>
        protected override void ClearItems() {
            for (int i = 0; i < Count; i++)
                UnsubscribeItemEvents(this[i]);
            base.ClearItems();
        }
        void SubscribeItemEvents(SegmentedButton item) {
            if(item != null)
                item.PropertyChanged += OnItemPropertyChanged;
        }
        void UnsubscribeItemEvents(SegmentedButton item) {
            if(item != null)
                item.PropertyChanged -= OnItemPropertyChanged;
        }
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(ItemPropertyChanged != null)
                ItemPropertyChanged(sender, e);
        }
    }
}
