/*
 * Declares wrapper contracts that expose the original collection object behind a non-generic
 * dictionary or list view.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedDictionary : IDictionary
  {
    object UnderlyingDictionary { get; }
  }

  internal interface IWrappedList : IList
  {
    object UnderlyingList { get; }
  }

  internal interface IWrappedCollection : IList
  {
    object UnderlyingCollection { get; }
  }
}
