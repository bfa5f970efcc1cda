// Stand-in for the Unity engine, TextMesh Pro, the Input System, UnityAsync and Addressables: only the
// members the game calls. Unity is not rebuilt; Addressables reads its assets from catalog.json.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine {
    [JsonConverter(typeof(AssetNameConverter)), TypeConverter(typeof(AssetKeyConverter))]
    public class Object {
        public string name;

        /// <summary>
        /// Gives only the name, unlike Unity, whose Object.ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;
    }

    public class MonoBehaviour : Object { }

    public class ScriptableObject : Object { }

    // Writes an asset reference as its name and reads a name as the catalog's asset of that name and type.
    public class AssetNameConverter : JsonConverter {
        public override bool CanConvert(Type objectType) => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            writer.WriteValue(((Object)value).name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            return reader.Value == null ? null : Addressables.Find((string)reader.Value, objectType);
        }
    }

    // Reads a dictionary key, an asset's name, as that asset.
    public class AssetKeyConverter : TypeConverter {
        private readonly Type type;

        public AssetKeyConverter(Type type) => this.type = type;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => false;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => Addressables.Find((string)value, type);
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application {
        public static bool runInBackground;
        /// <summary>
        /// A writable field here; in Unity it is a read-only property.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BeastBreaker");
    }
}

namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        public bool interactable = true;
    }
}

namespace TMPro {
    public class TMP_Text : UnityEngine.MonoBehaviour {
        public string text;
    }
}

namespace UnityEngine.InputSystem {
    public class InputAction {
        public struct CallbackContext { }

        public event Action<CallbackContext> started;
        private bool enabled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        // The key going down.
        public void Press() {
            if (enabled) started?.Invoke(new CallbackContext());
        }
    }
}

namespace UnityAsync {
    public static class Await {
        public static System.Runtime.CompilerServices.YieldAwaitable NextUpdate() => Task.Yield();
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations {
    public struct AsyncOperationHandle<T> {
        public Task<T> Task;
    }
}

namespace UnityEngine.AddressableAssets {
    public static class Addressables {
        private static Dictionary<string, List<Object>> catalog;

        private static Dictionary<string, List<Object>> Catalog {
            get {
                if (catalog != null) return catalog;
                var labels = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json"))).Properties().ToList();
                catalog = new Dictionary<string, List<Object>>();
                foreach (var label in labels) {
                    var type = typeof(Object).Assembly.GetTypes().First(t => t.Name == label.Name);
                    catalog[label.Name] = label.Value.Select(entry => {
                        var asset = (Object)Activator.CreateInstance(type);
                        asset.name = (string)entry["name"];
                        return asset;
                    }).ToList();
                }
                foreach (var label in labels) {
                    for (int i = 0; i < catalog[label.Name].Count; i++) {
                        JsonSerializer.CreateDefault().Populate(label.Value[i].CreateReader(), catalog[label.Name][i]);
                    }
                }
                return catalog;
            }
        }

        internal static Object Find(string name, Type type) {
            return Catalog.Values.SelectMany(assets => assets).FirstOrDefault(asset => asset.name == name && type.IsInstanceOfType(asset));
        }

        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object label, Action<T> callback) {
            // An unknown label throws KeyNotFoundException at once, unlike Addressables, which
            // reports an invalid key through a failed operation.
            var assets = Catalog[(string)label].Cast<T>().ToList();
            if (callback != null) assets.ForEach(callback);
            return new AsyncOperationHandle<IList<T>> { Task = Task.FromResult<IList<T>>(assets) };
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) {
            // An unknown key yields a finished task holding null, unlike Addressables, which fails
            // the operation with an invalid-key error.
            return new AsyncOperationHandle<T> { Task = Task.FromResult((T)(object)Find((string)key, typeof(T))) };
        }
    }
}
