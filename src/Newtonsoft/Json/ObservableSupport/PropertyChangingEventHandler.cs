using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
  /// <summary>
  /// Represents the method that will handle the
  /// <see cref="INotifyPropertyChanging.PropertyChanging"/> event.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">A <see cref="PropertyChangingEventArgs"/> that contains the event data.</param>
  public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
