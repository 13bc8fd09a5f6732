using System;

namespace Newtonsoft.Json.ObservableSupport
{
  /// <summary>
  ///     Provides data for the <see cref="INotifyCollectionChanged.CollectionChanged" /> event.
  /// </summary>
  public class NotifyCollectionChangedEventArgs : EventArgs
  {
  }
}
