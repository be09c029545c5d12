/*
 * Listeners live in one static dictionary of per-id delegate lists. All AddListener and
 * RemoveListener overloads funnel into Add and Remove. Each Broadcast overload copies the id's
 * list through Snapshot, then calls only the entries whose delegate type matches its own payload.
 * A listener stays registered until a matching RemoveListener takes it out.
 */
using System;
using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// Event bus keyed by ushort ids; all id holders share one id space. A listener with a payload
    /// is called only by a broadcast with the same payload types. Dispatch runs over a snapshot of
    /// the listener list, so a listener may remove itself (or others) while it is being called.
    /// </summary>
    public static class BroadcastManager
    {
        /// <summary>
        /// An id's list exists only while it holds a delegate: Add creates it and Remove deletes it
        /// once empty. A handler added twice is stored twice and called twice per broadcast.
        /// </summary>
        private static readonly Dictionary<ushort, List<Delegate>> _listeners = new Dictionary<ushort, List<Delegate>>();

        public static void AddListener(ushort eventId, Callback handler)
        {
            Add(eventId, handler);
        }

        public static void AddListener<T>(ushort eventId, Callback<T> handler)
        {
            Add(eventId, handler);
        }

        public static void AddListener<T1, T2>(ushort eventId, Callback<T1, T2> handler)
        {
            Add(eventId, handler);
        }

        public static void RemoveListener(ushort eventId, Callback handler)
        {
            Remove(eventId, handler);
        }

        public static void RemoveListener<T>(ushort eventId, Callback<T> handler)
        {
            Remove(eventId, handler);
        }

        public static void RemoveListener<T1, T2>(ushort eventId, Callback<T1, T2> handler)
        {
            Remove(eventId, handler);
        }

        public static void Broadcast(ushort eventId)
        {
            // The copy is taken before any call, so a listener added during this broadcast is
            // first called on the next one. One removed mid-broadcast is still called if the copy
            // holds it.
            Delegate[] snapshot = Snapshot(eventId);
            for (int i = 0; i < snapshot.Length; i++)
            {
                // Payload listeners fail this cast and are skipped, so a no-payload broadcast on
                // an id holding only Callback<int> listeners calls nobody.
                Callback cb = snapshot[i] as Callback;
                if (cb != null)
                {
                    cb();
                }
            }
        }

        public static void Broadcast<T>(ushort eventId, T arg)
        {
            Delegate[] snapshot = Snapshot(eventId);
            for (int i = 0; i < snapshot.Length; i++)
            {
                Callback<T> cb = snapshot[i] as Callback<T>;
                if (cb != null)
                {
                    cb(arg);
                }
            }
        }

        public static void Broadcast<T1, T2>(ushort eventId, T1 arg1, T2 arg2)
        {
            Delegate[] snapshot = Snapshot(eventId);
            for (int i = 0; i < snapshot.Length; i++)
            {
                Callback<T1, T2> cb = snapshot[i] as Callback<T1, T2>;
                if (cb != null)
                {
                    cb(arg1, arg2);
                }
            }
        }

        private static void Add(ushort eventId, Delegate handler)
        {
            // A null handler is ignored rather than stored.
            if (handler == null)
            {
                return;
            }
            List<Delegate> list;
            if (!_listeners.TryGetValue(eventId, out list))
            {
                list = new List<Delegate>();
                _listeners.Add(eventId, list);
            }
            list.Add(handler);
        }

        private static void Remove(ushort eventId, Delegate handler)
        {
            List<Delegate> list;
            if (handler == null || !_listeners.TryGetValue(eventId, out list))
            {
                return;
            }
            // Delegate equality: the same method on the same target, or the same lambda instance.
            list.Remove(handler);
            // List.Remove drops only the first equal entry, so a handler added twice needs two
            // removals before the id goes.
            if (list.Count == 0)
            {
                _listeners.Remove(eventId);
            }
        }

        private static Delegate[] Snapshot(ushort eventId)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(eventId, out list))
            {
                // An unknown id gives an empty array, so broadcasting with no listeners does
                // nothing.
                return new Delegate[0];
            }
            return list.ToArray();
        }
    }
}
