/*
 * Adds bulk add, remove and replace to ObservableCollection by changing the inner Items list
 * directly and raising one Reset notification per call instead of one per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
                Items.Add(item);
            OnReset();
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            foreach (var item in collection)
                Items.Remove(item);
            OnReset();
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            // Clears without notifying; the single Reset raised by AddRange covers both steps.
            Items.Clear();
            AddRange(collection);
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
