// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with
// Instantiate, Destroy and Unity's "fake null" for destroyed objects.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public override bool Equals(object other)
        {
            if (other == null)
                return m_Destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Only GameObjects and components can be copied in this stub, whereas Unity's
            // Instantiate also copies other objects such as ScriptableObjects.
            if (source == null)
                throw new ArgumentException("Only GameObjects and components can be instantiated.");
            GameObject clone = Cloner.Clone(source, parent);
            if (original is GameObject)
                return clone as T;
            return clone.m_Components[source.m_Components.IndexOf((Component)(object)original)] as T;
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyNow(obj);
        }
    }
}
