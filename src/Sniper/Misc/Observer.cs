/*
 * Routes GameEvent notifications to subscribed handlers through one static instance, created in
 * the static constructor, which also listens for Photon events. DispatchGameEvent sends online,
 * non-local events through PhotonNetwork.RaiseEvent and delivers everything else directly;
 * incoming Photon events reach the same handler lists through OnPunEvent. Four event types are
 * accepted only from the room's master client, both when sending and when receiving.
 */
using System.Collections.Generic;
using Sniper.Entity;

namespace Sniper.Misc
{
    public class Observer
    {
        public delegate void EventHandler(object args);

        private static Observer _instance;
        private Dictionary<GameEvent, List<EventHandler>> _events;

        private Observer()
        {
            _events = new Dictionary<GameEvent, List<EventHandler>>();
        }

        static Observer()
        {
            _instance = new Observer();
            PhotonNetwork.OnEventCall += _instance.OnPunEvent;
        }

        /// <summary>
        /// The Photon event code is cast back to GameEvent, so GameEvent values must fit in the
        /// byte that DispatchGameEvent sends.
        /// </summary>
        private void OnPunEvent(byte eventCode, object content, int senderId)
        {
            GameEvent eventType = (GameEvent)eventCode;
            if (IsMasterOnlyEvent(eventType) && (PhotonNetwork.room == null || senderId != PhotonNetwork.room.MasterClientId))
            {
                return;
            }
            LocalEventHandler(eventType, content, senderId);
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
        /// Adding the same handler twice makes it run twice per dispatch.
        /// </summary>
        public static void Subscribe(GameEvent eventType, EventHandler handler)
        {
            if (!CheckInit()) return;
            if (_instance._events.ContainsKey(eventType))
            {
                _instance._events[eventType].Add(handler);
            }
            else
            {
                List<EventHandler> newList = new List<EventHandler>();
                newList.Add(handler);
                _instance._events.Add(eventType, newList);
            }
        }

        /// <summary>
        /// Removes the handler from every event's list, one occurrence per list.
        /// </summary>
        public static void Unsubscribe(EventHandler handler)
        {
            if (!CheckInit()) return;
            foreach (var key in _instance._events.Keys)
            {
                _instance._events[key].Remove(handler);
            }
        }

        public static void DispatchGameEvent(GameEvent eventType, bool localEvent, object args = null, ReceiverGroup receiverGroup = ReceiverGroup.All)
        {
            if (!CheckInit()) return;
            if (MainSceneManager.Online && !localEvent)
            {
                if (!ThisPlayerCanSend(eventType))
                {
                    return;
                }
                // Sent reliably; with the default ReceiverGroup.All, the sender's own handlers
                // also run, through OnPunEvent.
                PhotonNetwork.RaiseEvent((byte)eventType, args, true, new RaiseEventOptions { Receivers = receiverGroup });
            }
            else
            {
                _instance.LocalEventHandler(eventType, args);
            }
        }

        private void LocalEventHandler(GameEvent eventType, object args = null, int senderID = -1)
        {
            if (_events.ContainsKey(eventType))
            {
                // Iterates over a copy, so a handler may subscribe or unsubscribe during dispatch
                // without breaking the loop.
                foreach (EventHandler handler in new List<EventHandler>(_events[eventType]))
                {
                    handler(args);
                }
            }
        }

        /// <summary>
        /// The master client may send any event; other players may send every event except the
        /// master-only ones.
        /// </summary>
        private static bool ThisPlayerCanSend(GameEvent eventType)
        {
            if (PhotonNetwork.player.ID == PhotonNetwork.room.MasterClientId) return true;
            bool filtered = false;
            if (IsMasterOnlyEvent(eventType))
            {
                filtered = true;
            }
            return !filtered;
        }

        private static bool IsMasterOnlyEvent(GameEvent eventType)
        {
            return eventType == GameEvent.OnShot || eventType == GameEvent.MoveEnded || eventType == GameEvent.PlayerInitiating || eventType == GameEvent.MatchFinished;
        }
    }
}
