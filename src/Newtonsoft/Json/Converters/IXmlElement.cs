#if !(UNITY_WINRT && !UNITY_EDITOR)
using System.Xml.Serialization;

namespace Newtonsoft.Json.Converters
{
  internal interface IXmlElement : IXmlNode
  {
    void SetAttributeNode(IXmlNode attribute);
    string GetPrefixOfNamespace(string namespaceURI);
  }
}
#endif
