#if !(UNITY_WINRT && !UNITY_EDITOR)
using System;
using System.Xml.Serialization;

namespace Newtonsoft.Json.Converters
{
  internal interface IXmlDeclaration : IXmlNode
  {
    string Version { get; }
    string Encoding { get; set; }
    string Standalone { get; set; }
  }
}
#endif
