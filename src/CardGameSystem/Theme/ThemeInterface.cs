/*
 * Declares a parameterless callback type for theme-change notifications.
 */
namespace CardGameSystem.Theme
{
    public delegate void ThemeChanged();
}
