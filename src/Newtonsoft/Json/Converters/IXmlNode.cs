#if !(UNITY_WINRT && !UNITY_EDITOR)
namespace Newtonsoft.Json.Converters
{
  internal interface IXmlNode
  {
  }
}
#endif
