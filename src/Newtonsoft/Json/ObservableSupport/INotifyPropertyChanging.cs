using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
  /// <summary>
  /// Indicates that the value of a property is changing.
  /// </summary>
  public interface INotifyPropertyChanging
  {
    /// <summary>
    /// Occurs before the value of a property changes.
    /// </summary>
    event PropertyChangingEventHandler PropertyChanging;
  }
}
