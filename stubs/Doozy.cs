// Small working replacement for Doozy's UI views (Doozy.Engine.UI, Doozy.Engine.Settings): keeps
// which views are visible, as "category/name", so a host can show them.
using System.Collections.Generic;

namespace Doozy.Engine.UI
{
    public class UIView
    {
        public static readonly List<string> Visible = new List<string>();

        public static void ShowView(string category, string name)
        {
            if (!Visible.Contains(category + "/" + name))
                Visible.Add(category + "/" + name);
        }

        public static void HideView(string category, string name) => Visible.Remove(category + "/" + name);

        public static void HideViewCategory(string category) => Visible.RemoveAll(view => view.StartsWith(category + "/"));
    }
}

namespace Doozy.Engine.Settings
{
    // The scripts only name this namespace in a using.
    internal static class Settings { }
}
