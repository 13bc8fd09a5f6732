#if !(UNITY_WINRT && !UNITY_EDITOR)
using System;
using System.Xml.Serialization;

namespace Newtonsoft.Json.Converters
{
  /// <summary>
  /// Specifies how <see cref="DateTime"/> and <see cref="DateTimeOffset"/> values are formatted when writing JSON text, and the accepted formats when reading JSON text.
  /// </summary>
  public enum JsonDateTimeSerializationMode
  {
    Local,
    Utc,
    Unspecified,
    RoundtripKind
  }
}
#endif
