namespace Newtonsoft.Json.Schema
{
  /// <summary>
  /// Represents the callback method that will handle JSON schema validation events and the <see cref="ValidationEventArgs"/>.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">The <see cref="ValidationEventArgs"/> instance containing the validation event data.</param>
  public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
