// Stand-in for the Odin Inspector attributes (Sirenix.OdinInspector): editor-only markers, so
// each is an empty attribute with the constructors the game uses.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Medium, Large }

    [AttributeUsage(AttributeTargets.All)]
    public class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name) { }
        public ButtonAttribute(string name, ButtonSizes size) { }
    }
}
