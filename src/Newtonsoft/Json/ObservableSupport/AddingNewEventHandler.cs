using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
  /// <summary>
  /// Represents the method that will handle an event raised before a new item is added to a collection.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">A <see cref="AddingNewEventArgs"/> that contains the event data.</param>
  public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
