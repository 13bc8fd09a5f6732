/*
 * Static publish/subscribe hub for networking events. It holds, per event type, a list of handlers
 * that take a request type and an argument. Subscribe appends to the list, Unsubscribe removes a
 * handler from every list, and the Dispatch overloads call the handlers for one event type. The
 * single instance is created by the static constructor, so the hub works without any setup call.
 */
using System.Collections.Generic;

namespace Sniper.Networking
{
    public class NetworkingObserver
    {
        public delegate void NetworkEventHandler(RequestManager.RequestType requestType, object args);

        static NetworkingObserver()
        {
            _instance = new NetworkingObserver();
        }

        private NetworkingObserver()
        {
            _events = new Dictionary<NetworkingEvent, List<NetworkEventHandler>>();
        }

        private static bool CheckInit()
        {
            if (_instance == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Duplicates are not filtered. A handler subscribed twice runs twice per dispatch.
        /// </summary>
        public static void Subscribe(NetworkingEvent eventType, NetworkEventHandler handler)
        {
            if (!CheckInit())
            {
                return;
            }

            if (_instance._events.ContainsKey(eventType))
            {
                _instance._events[eventType].Add(handler);
            }
            else
            {
                var handlers = new List<NetworkEventHandler>();
                handlers.Add(handler);
                _instance._events.Add(eventType, handlers);
            }
        }

        /// <summary>
        /// Removes at most one occurrence per event list, as List.Remove does, so a doubly
        /// subscribed handler needs two calls.
        /// </summary>
        public static void Unsubscribe(NetworkEventHandler handler)
        {
            if (!CheckInit())
            {
                return;
            }

            foreach (var item in _instance._events.Keys)
            {
                _instance._events[item].Remove(handler);
            }
        }

        public static void Dispatch(NetworkingEvent eventType, RequestManager.RequestType requestType, object args = null)
        {
            if (!CheckInit())
            {
                return;
            }

            if (_instance._events.ContainsKey(eventType))
            {
                // Iterates a copy, so handlers can subscribe or unsubscribe during dispatch
                // without breaking the enumeration.
                foreach (var item in new List<NetworkEventHandler>(_instance._events[eventType]))
                {
                    item(requestType, args);
                }
            }
        }

        /// <summary>
        /// Calls every handler once per request entry, passing that entry's key and value. Two
        /// requests and three handlers make six calls.
        /// </summary>
        public static void Dispatch(NetworkingEvent eventType, Dictionary<RequestManager.RequestType, object> requests)
        {
            if (!CheckInit())
            {
                return;
            }

            if (_instance._events.ContainsKey(eventType))
            {
                foreach (var type in requests.Keys)
                {
                    foreach (var handler in new List<NetworkEventHandler>(_instance._events[eventType]))
                    {
                        handler(type, requests[type]);
                    }
                }
            }
        }

        private static NetworkingObserver _instance;
        private Dictionary<NetworkingEvent, List<NetworkEventHandler>> _events;
    }
}
