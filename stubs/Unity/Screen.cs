// Stand-in for the screen and touches: what a host or a test uses to see the active UI and to touch
// it. A click reaches the object's click handlers (UIEventListener, UIButton, UIToggle) as NGUI's
// touch would; a disabled button takes no click. A drag goes through Input, one touch phase a frame.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Clicks the active object at the path (full, or its unique end, "#n" for the n-th of several); false if none.</summary>
        public static bool Click(string path)
        {
            var go = Touchable(path);
            if (go == null || go.components.OfType<UIButton>().Any(b => !b.isEnabled))
            {
                return go != null;
            }
            Send(go, "OnClick");
            return true;
        }

        /// <summary>
        /// Drags a finger from the active object at one path to another's, or to a world point "x,y", as a
        /// touch would: down, two moves, held still, up, one a frame. False if an end shows nothing.
        /// </summary>
        public static bool Drag(string from, string to)
        {
            var start = Touchable(from);
            var target = Touchable(to);
            string[] xy = to.Split(',');
            float x = 0f, y = 0f;
            bool isPoint = xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            if (start == null || (target == null && !isPoint))
            {
                return false;
            }
            Vector3 begin = start.transform.position, end = target != null ? target.transform.position : new Vector3(x, y, 0f);
            Input.queued.Enqueue(new Touch { position = begin, phase = TouchPhase.Began });
            Input.queued.Enqueue(new Touch { position = (begin + end) * 0.5f, phase = TouchPhase.Moved });
            Input.queued.Enqueue(new Touch { position = end, phase = TouchPhase.Moved });
            Input.queued.Enqueue(new Touch { position = end, phase = TouchPhase.Stationary });
            Input.queued.Enqueue(new Touch { position = end, phase = TouchPhase.Ended });
            return true;
        }

        /// <summary>Types the text into the input at the path; false if there is none.</summary>
        public static bool Type(string path, string text)
        {
            var input = Touchable(path)?.components.OfType<UIInput>().FirstOrDefault();
            if (input != null)
            {
                input.value = text;
            }
            return input != null;
        }

        /// <summary>The active UI, one line per active object: its path, label text, sprite, button state.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var go in Objects())
            {
                sb.Append(PathOf(go));
                foreach (var c in go.components)
                {
                    if (c is UILabel l) sb.Append(" \"" + l.text + "\"");
                    if (c is UISprite s) sb.Append(" sprite=" + s.spriteName);
                    if (c is UIButton b) sb.Append(b.isEnabled ? " button=on" : " button=off");
                    if (c is UIInput i) sb.Append(" input=\"" + i.value + "\"");
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>The active object at the path; "path#n" is the n-th (from 0) of the objects that share it, as Show lists them.</summary>
        static GameObject Touchable(string path)
        {
            List<GameObject> all = Objects().ToList();
            int hash = path.LastIndexOf('#'), n;
            if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n))
            {
                return all.FirstOrDefault(g => PathOf(g) == path) ?? all.FirstOrDefault(g => PathOf(g).EndsWith("/" + path));
            }
            path = path.Substring(0, hash);
            List<GameObject> same = all.Where(g => PathOf(g) == path).ToList();
            return (same.Count > 0 ? same : all.Where(g => PathOf(g).EndsWith("/" + path)).ToList()).ElementAtOrDefault(n);
        }
    }
}
