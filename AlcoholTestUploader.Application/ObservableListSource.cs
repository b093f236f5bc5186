using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;

namespace AlcoholTestUploader.Application
{
    /// <summary>
    /// Represents an in-memory collection of items.
    /// </summary>
    /// <typeparam name="T">The type of items in the ObservableSourceList.</typeparam>
    public class ObservableListSource<T> : ObservableCollection<T>, IListSource
        where T : class
    {
        /// <summary>
        /// Created lazily on first GetList call and reused afterwards, so every binding shares one
        /// list that stays in sync with this collection.
        /// </summary>
        private IBindingList _bindingList;

        /// <summary>
        /// False: the collection itself is the list to bind, not a collection of lists.
        /// </summary>
        bool IListSource.ContainsListCollection => false;

        IList IListSource.GetList()
        {
            return _bindingList ?? (_bindingList = this.ToBindingList());
        }
    }
}
