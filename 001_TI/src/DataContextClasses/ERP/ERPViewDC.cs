/*
 * Holds the list of prescription groups for the view. Any add, remove or replace inside the
 * current list is passed on as one PropertyChanged event named ERPDataItemsChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace TI.DataContextClasses.ERP
{
  using U = Lanmeria.Utils;

  class ERPViewDC : INotifyPropertyChanged
  {
    private ObservableCollection<ERPGroupItemDC> erpdataitems;
    public ERPViewDC ()
    {
      ERPDataItems = new ObservableCollection<ERPGroupItemDC> ();
    }

    void ERPDataItems_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
    {
      // Handle Collection Changes 
      PropertyChanged?.Invoke (this, new PropertyChangedEventArgs ("ERPDataItemsChanged"));
    }

    public ObservableCollection<ERPGroupItemDC> ERPDataItems
    {
      get { return erpdataitems; }
      // The handler is moved from the old list to the new one, so a replaced list stops raising
      // events. A null value fails at the registration line.
      set
      {
        // Alten EventHandler, falls vorhanden, entfernen 
        if (erpdataitems != null)
          erpdataitems.CollectionChanged -= ERPDataItems_CollectionChanged;

        erpdataitems = value;

        // Neuen EventHandler registrieren 
        erpdataitems.CollectionChanged += ERPDataItems_CollectionChanged;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
