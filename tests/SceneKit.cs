using UnityEngine;

namespace Game.Tests
{
    /// <summary>A test's own objects, built as a Unity scene holds them: under a root kept inactive until they are set.</summary>
    static class SceneKit
    {
        public static GameObject Root(string name = "Test")
        {
            var root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        public static GameObject Obj(string name, GameObject parent, Vector3 pos = default(Vector3))
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = pos;
            return go;
        }

        public static T Add<T>(string name, GameObject parent, Vector3 pos = default(Vector3)) where T : Component
        {
            return Obj(name, parent, pos).AddComponent<T>();
        }

        public static BoxCollider Trigger(GameObject go, Vector3 size)
        {
            BoxCollider box = go.GetComponent<BoxCollider>();
            if (box == null) box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return box;
        }

        /// <summary>Presses and releases a key, a frame each.</summary>
        public static void Key(KeyCode key)
        {
            Engine.SetKey(key, true);
            Engine.Frame();
            Engine.SetKey(key, false);
            Engine.Frame();
        }
    }
}
