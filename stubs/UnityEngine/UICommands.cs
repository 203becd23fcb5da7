// Stand-in-only part of the engine stand-in: the screen, click and type commands that show and drive the UI in place of a display.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class UICommands
    {
        public static string Screen()
        {
            StringBuilder lines = new StringBuilder();
            foreach (Behaviour m in Ordered<Behaviour>())
            {
                if (!On(m))
                    continue;
                string n = m.gameObject.name;
                if (m is Text)
                    lines.AppendLine("text " + n + ": " + ((Text)m).text.Replace("\n", "\\n"));
                else if (m is InputField)
                    lines.AppendLine("input " + n + ": " + ((InputField)m).text);
                else if (m is Toggle)
                    lines.AppendLine("toggle " + n + ": " + (((Toggle)m).isOn ? "on" : "off") + Locked(m));
                else if (m is Button)
                    lines.AppendLine("button " + n + Locked(m));
                else if (m is Image && (((Image)m).fillAmount < 1 || ((Image)m).type == Image.Type.Filled))
                    lines.AppendLine("image " + n + ": " + ((Image)m).fillAmount.ToString("F2", CultureInfo.InvariantCulture));
                else if (m is Animator && m.transform is RectTransform && ((Animator)m).trueBools.Count > 0)
                    lines.AppendLine("animator " + n + ": " + string.Join(" ", ((Animator)m).trueBools));
            }
            return lines.ToString();
        }

        public static bool Click(string name)
        {
            int h = name.LastIndexOf('#'), n;
            if (h <= 0 || !int.TryParse(name.Substring(h + 1), out n))
                n = 1;
            else
                name = name.Substring(0, h);
            foreach (MonoBehaviour m in Ordered<MonoBehaviour>())
            {
                if ((m is Button || m is Toggle) && m.gameObject.name == name && On(m) && Locked(m) == "" && --n == 0)
                {
                    if (m is Button)
                        ((Button)m).onClick.Invoke();
                    else
                        ((Toggle)m).isOn = !((Toggle)m).isOn;
                    return true;
                }
            }
            return false;
        }

        public static bool Type(string name, string text)
        {
            foreach (InputField f in Ordered<InputField>())
            {
                if (f.gameObject.name == name && On(f) && Locked(f) == "")
                {
                    f.text = text;
                    f.onEndEdit.Invoke(f.text);
                    return true;
                }
            }
            return false;
        }

        internal static bool On(Behaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        static string Locked(Component c)
        {
            if (c is Button && ((Button)c).targetGraphic != null && !On(((Button)c).targetGraphic))
                return " (graphic off)";
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.interactable)
                    return " (locked)";
            }
            return "";
        }

        internal static List<T> Ordered<T>() where T : Component
        {
            List<Transform> all = new List<Transform>(Host.Live<Transform>());
            return Host.Live<T>().OrderBy(c => Path(c.transform, all), Comparer<List<int>>.Create(Compare)).ToList();
        }

        static List<int> Path(Transform t, List<Transform> all)
        {
            List<int> p = new List<int>();
            for (; t.parent != null; t = t.parent)
                p.Insert(0, t.GetSiblingIndex());
            p.Insert(0, all.IndexOf(t));
            return p;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}
