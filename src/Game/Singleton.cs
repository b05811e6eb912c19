/*
 * Two lazily created singleton bases. Singleton<T> makes a plain T with new() under a
 * double-checked lock. UnitySingleton<T> returns the component already in the scene, or else adds
 * one to a new hidden object. Awake keeps the first instance alive across scene loads and destroys
 * later duplicates.
 */
using UnityEngine;

namespace Game {
    public abstract class Singleton<T> where T : new() {
        private static T _instance;
        static readonly object _lock = new object();
        protected Singleton() { }

        public static T Instance {
            get {
                if (_instance == null) {
                    lock (_lock) {
                        if (_instance == null) {
                            _instance = new T();
                        }
                    }
                }
                return _instance;
            }
        }
    }
    public class UnitySingleton<T> : MonoBehaviour where T : UnityEngine.Component {
        private static T _instance;
        public static T Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    // When the scene holds none, HideAndDontSave keeps the new object out of the
                    // hierarchy and out of saved scenes.
                    if (_instance == null) {
                        GameObject obj = new GameObject();
                        obj.hideFlags = HideFlags.HideAndDontSave;
                        _instance = (T)obj.AddComponent(typeof(T));
                    }
                }
                return _instance;
            }
        }

        public virtual void Awake() {
            DontDestroyOnLoad(gameObject);
            // 如果场上有多个的话，删除掉
            if (_instance == null) {
                _instance = (object)this as T;
            } else if (_instance != this) {
                Destroy(gameObject);
            }
        }
    }
}
