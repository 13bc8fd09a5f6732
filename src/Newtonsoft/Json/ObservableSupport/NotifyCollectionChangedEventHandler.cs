namespace Newtonsoft.Json.ObservableSupport
{
  /// <summary>
  ///     Represents the method that will handle the <see cref="INotifyCollectionChanged.CollectionChanged" /> event.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">A <see cref="NotifyCollectionChangedEventArgs" /> that contains the event data.</param>
  public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
