// A plain stand-in for the Unity engine, which can't be had here: only what XMLManager.cs calls.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using StbImageSharp;

namespace UnityEngine
{
    public class HideInInspector : Attribute { }

    public class MonoBehaviour
    {
        // Runs the routine to its end before returning: a yielded WaitForSeconds waits its seconds, anything else goes on at once.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is WaitForSeconds wait)
                    Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
            }
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Downloads in its constructor; WWW_URL_MAP=FROM=TO rewrites the start of a URL, to point a server at this machine.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly byte[] bytes;
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                string[] map = (Environment.GetEnvironmentVariable("WWW_URL_MAP") ?? "").Split('=', 2);
                if (map.Length == 2 && url.StartsWith(map[0]))
                    url = map[1] + url.Substring(map[0].Length);
                bytes = url.StartsWith("file://")
                    ? File.ReadAllBytes(new Uri(url).LocalPath)
                    : client.GetByteArrayAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                ImageResult image = ImageResult.FromMemory(bytes);
                return new Texture2D { width = image.Width, height = image.Height };
            }
        }
    }

    public class Texture2D
    {
        public int width, height;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public class Sprite
    {
        public Texture2D texture;
        public Rect rect;

        /// <summary>
        /// The pivot is ignored in this stub, unlike Unity, where the sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Application
    {
        /// <summary>
        /// Read from BUNDLE_IDENTIFIER here, empty when unset, unlike Unity, which gives the app's
        /// own identifier.
        /// </summary>
        public static string bundleIdentifier { get { return Environment.GetEnvironmentVariable("BUNDLE_IDENTIFIER") ?? ""; } }
    }
}

namespace UnityEngine.SceneManagement
{
    // Empty: only so that XMLManager.cs's using compiles.
    public class SceneManager { }
}
