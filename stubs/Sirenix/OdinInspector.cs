// Stand-in for Sirenix Odin Inspector's attributes (Sirenix.OdinInspector): editor-only markers, they do nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public class HideMonoScriptAttribute : Attribute
    {
    }

    public class ShowInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        /// <summary>
        /// The message and its type are dropped in this stub, whereas Odin's InfoBoxAttribute keeps
        /// them in public fields.
        /// </summary>
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
        {
        }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title)
        {
        }
    }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group)
        {
        }
    }

    public class ToggleGroupAttribute : Attribute
    {
        public ToggleGroupAttribute(string toggleMemberName, string groupTitle = null)
        {
        }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
        }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group)
        {
        }
    }
}
