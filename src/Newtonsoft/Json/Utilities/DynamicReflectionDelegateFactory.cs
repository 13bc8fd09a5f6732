/*
 * Declares delegate shapes for parameterless object creation and for calling a method on a target.
 */
namespace Newtonsoft.Json.Utilities
{
  /// <summary>
  /// Represents a method that creates an instance of <typeparamref name="T"/>.
  /// </summary>
  internal delegate T Creator<T>();

  public delegate object D1();

  internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
