// Stands in for Photon PUN (ExitGames.Client.Photon): Hashtable, the property table of players and rooms.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A table of custom properties. Reading a key that is not there gives null.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(IDictionary<object, object> source) : base(source)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Merges the given properties in, as the server does: a null value removes its key.
        /// </summary>
        internal void Merge(Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }
            foreach (KeyValuePair<object, object> pair in properties)
            {
                if (pair.Value == null)
                {
                    Remove(pair.Key);
                }
                else
                {
                    base[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// True when every key of expected is here with an equal value.
        /// </summary>
        internal bool ContainsAll(Hashtable expected)
        {
            if (expected == null)
            {
                return true;
            }
            foreach (KeyValuePair<object, object> pair in expected)
            {
                object value;
                if (!TryGetValue(pair.Key, out value) || !Equals(value, pair.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
